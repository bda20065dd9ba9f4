using System.Drawing;
using System.Drawing.Imaging;

namespace ImageMapper
{
	/// <summary>
	/// Direct pixel access to a bitmap. Between LockBitmap and UnlockBitmap the pixels of the
	/// wrapped bitmap (the same object, not a copy) are read and written in memory as 24-bit BGR
	/// PixelData; UnlockBitmap writes them back into the bitmap.
	/// </summary>
	public unsafe class UnsafeBitmap
	{
		private readonly Bitmap bitmap;
		private BitmapData bitmapData;
		private byte* pBase;
		private int stride;

		public UnsafeBitmap(Bitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		public Bitmap Bitmap
		{
			get { return bitmap; }
		}

		public void LockBitmap()
		{
			Rectangle bounds = new Rectangle(Point.Empty, bitmap.Size);
			bitmapData = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			stride = bitmapData.Stride;
			pBase = (byte*)bitmapData.Scan0.ToPointer();
		}

		public PixelData GetPixel(int x, int y)
		{
			return *PixelAt(x, y);
		}

		public void SetPixel(int x, int y, PixelData colour)
		{
			*PixelAt(x, y) = colour;
		}

		public void UnlockBitmap()
		{
			bitmap.UnlockBits(bitmapData);
			bitmapData = null;
			pBase = null;
		}

		private PixelData* PixelAt(int x, int y)
		{
			return (PixelData*)(pBase + y * stride + x * sizeof(PixelData));
		}
	}
}
