/*
 * Prints or previews raster images through the PrintDocument and dialogs shared by the control's
 * printer attributes. The constructor subscribes to PrintPage. SetPreviewImage supplies a single
 * image and AddPages queues page bitmaps. ShowPreview opens the preview dialog, which raises
 * PrintPage, and each page fits its bitmap to the page and centers it, keeping the aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

using norvoTia.Main;
using norvoTia.Professional;

using norvoTia.sdGeometry;

using PrintLayout;

namespace Printing
{
    class PrintController
    {
        String sdPath;
        PrintPreviewDialog ppd;
        PageSetupDialog pageSetupDlg;
        PrintDocument printDoc;
        PrintDialog printDlg;

        sdDrawArea doc;


        norvoTiaCtrl norvoTiaCtrlObject;

        Bitmap baseBitmap;
        Bitmap smallBaseBitmap;

        Image baseSmallImage;

        System.Collections.Generic.List<Bitmap> BitmapList = new List<Bitmap>();
        /// <summary>
        /// Index of the next queued bitmap; it returns to 0 after the last page so a later preview
        /// or print starts again from the first bitmap.
        /// </summary>
        int currentPageIndex = 0;

        bool whiteColorBackground;


        double deviceToPrinterRatio = 1;
        double printerToImageRatio = 1;

#region ======================================================================================================================== Constructor

        public PrintController(norvoTiaCtrl a)
        {
            doc = a.Document;
            this.norvoTiaCtrlObject = a;

            ppd = a.PrinterAtt.previewDialog;
            pageSetupDlg = a.PrinterAtt.setupDlg;
            printDlg = a.PrinterAtt.printDlg;
            printDoc = a.PrinterAtt.document;
            // The document is shared through PrinterAtt, so each new controller adds another
            // handler; UnhookPrintPage removes this one.
            printDoc.PrintPage += new PrintPageEventHandler(OnPrintPage);
        }

        void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            // Queued pages take priority; the single image from SetPreviewImage is printed only
            // when the queue is empty, so it must be set by then.
            if (BitmapList.Count > 0)
            {
                MultiPageMultiImageSizing(e);
            }
            else
            {
                PageOneImageSizing(e.Graphics);
            }
        }

        void MultiPageMultiImageSizing(PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            if (whiteColorBackground == true)
            {
                e.Graphics.Clear(Color.White);
            }

            DrawScaledImage(BitmapList[currentPageIndex], new Size(printDoc.DefaultPageSettings.Bounds.Width, printDoc.DefaultPageSettings.Bounds.Height), new Point3D(BitmapList[currentPageIndex].Width, BitmapList[currentPageIndex].Height), g);

            // Each queued bitmap is drawn on its own page.
            currentPageIndex++;
            // Example with three queued bitmaps: after each page the index becomes 1, 2, then 3,
            // so HasMorePages is true, true, then false.
            e.HasMorePages = currentPageIndex < BitmapList.Count;
            if (!e.HasMorePages)
            {
                currentPageIndex = 0;
            }

        }

        void PageOneImageSizing(Graphics g)
        {
            if (whiteColorBackground == true)
            {
                g.Clear(Color.White);
            }
            DrawScaledImage(baseBitmap, new Size(printDoc.DefaultPageSettings.Bounds.Width, printDoc.DefaultPageSettings.Bounds.Height), new Point3D(baseBitmap.Width, baseBitmap.Height), g);
        }

        internal void DrawScaledImage(Bitmap Image, Size printerdisplaysize, Point3D pp3v, Graphics graph)
        {
            int w = Image.Width;
            int h = Image.Height;
            
            float p = 0;
            float r = 0;
            float f = 0;
            // Fit scale per axis, and the smaller one wins so the whole region fits: an 850x1100
            // page and a 1700x1100 region give r 0.5 and f 1.0, so p is 0.5 and the result is
            // 850x550.
            r = printerdisplaysize.Width / (float)pp3v.x;
            f = printerdisplaysize.Height / (float)pp3v.y;
            if (f < r)
            {
                p = f;
            }
            else
            {
                p = r;
            }
            graph.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // f1 and f2 offset a pp3v-sized window centered in the image, and f3 and f4 center the
            // scaled window on the page; both callers pass the image's own size, so f1 and f2 are
            // 0 and the example above is drawn at (0, 275).
            float f1 = (float)(h - pp3v.y) / 2f;
            float f2 = (float)(w - pp3v.x) / 2f;
            float f3 = (float)(printerdisplaysize.Height - pp3v.y * p) / 2f;
            float f4 = (float)(printerdisplaysize.Width - pp3v.x * p) / 2f;
            
            graph.DrawImage(Image, -f2*p + f4 ,-f1*p + f3 ,w*p, h*p);
        }
#endregion

    #region =========================================================================================================== Print Bitmap
        public void SetPreviewImage(Bitmap bitmap)
        {
            baseBitmap = bitmap;
            // Thumbnail at one fifth of each side, e.g. 1000x800 gives 200x160.
            smallBaseBitmap = PrintLayoutForm.CreateFilledBitmap(bitmap, new Size((int)(bitmap.Width * 0.2), (int)(bitmap.Height * 0.2)));
            baseSmallImage = bitmap;
        }

        public void AddPages(List<Bitmap> bitmap)
        {
            for (int i = 0; i < bitmap.Count; i++)
            {
                BitmapList.Add(bitmap[i]);
                smallBaseBitmap = PrintLayoutForm.CreateFilledBitmap(bitmap[i], new Size((int)(bitmap[i].Width * 0.2), (int)(bitmap[i].Height * 0.2)));
            }
        }
    #endregion

        public void ShowPreview()
        {
            ppd.UseAntiAlias = true;
            ppd.WindowState = FormWindowState.Normal;
            ppd.ShowDialog();
        }

        public void UnhookPrintPage()
        {
            // Removing with a new delegate works because delegates compare equal when they share
            // target and method.
            this.printDoc.PrintPage -= new PrintPageEventHandler(OnPrintPage);
        }
    }
}
