/*
 * Builds a drawing area by filling its view, cursor, snap and style state with defaults, binding
 * it to the host control and helper objects, and then running a license check that decides the
 * HideLabel flag. The check reads an encoded file from the application data folder into
 * LicenseStore, optionally compares a stored hardware id, and tests a stored dot-separated version
 * triple against DefaultColorIndices through IsVersionSupported. If no license file passes, it
 * falls back to a License.txt next to the executable. Later members handle object snapping, draw
 * order in Objects2, reapplying dimension styles, disposal and routing the cursor between the
 * drawn crosshair and system cursors.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.View;
using norvoTia.Utility;
using norvoTia.SymbolTable;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Diagnostics;
using norvoTia.Professional;
using norvoTia.Professional.Misc;
using Registration;
using Cryptography;
using Resources;
using Culling;
using TemporaryObjects;
using TextBoundsCache;
using DimensionNumbering;
using Licensing;
using NorvoTia.RubberBand;
namespace norvoTia.Main
{
	public partial class sdDrawArea : IDrawArea
	{
		#region construction/destruction
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdDrawArea(IUserControl uc, IMeasureString measureString)
		{
			TrackBall = new VirtualTrackBall();
			ScreenOrigin = new sdGeometry.Point2D(0, 0);
			DrawState = new TextBoundsCache2();


			FilterObject = new sdFilterObject();

			IsActive = true;
			PendingNames = new System.Collections.Generic.List<string>();
			DefaultTextStyle = new sdTextStyle();
			LegacyItems = new ArrayList();
			this.measureString = measureString;

			StringItems = new System.Collections.Generic.List<string>();
			Ground2 = new sdGround();
			Grounds = new System.Collections.Generic.List<sdGround>();
			AllowRedraw = true;
			LastCommand2 = "";
			SnapEnabled = true;
			SelectionModel = new SpatialIndexer();
			PropertyTable = new Hashtable();
			ShowCursor = true;
			StatusText = "";

			EventRouter = new ObjectBuffer();
			BoundingBox2 = new sdBox();

			IsDrawingBlocked = true;

			Title = "";
			WorldOrigin = new sdGeometry.Point3D(0, 0, 0);
			LineWeight = LineWeightEnum.ByLayer;
			CrossHairSize = 5;
			PickBoxSize = 5;
			PromptText = "";

			DirtyItems = new List<RubberBandTool>();

			IsAutoScale = true;
			savedScale = 1;
			CommandInterpreter = new sdInterpreter { doc = this };

			HatchSpacing = 10.0f;
			CurrentTextHeight = 0.2;

			IsSmoothing = true;
			ZoomInward = true;
			IsPanEnabled2 = true;

			PanCursor = new sdOwnCursor();
			CustomCursor = new sdOwnCursor();
			ArrowCursor = new sdOwnCursor();

			BoundsDirty = true;
			// NaN coordinates mark the pick point as unset, and any numeric comparison against
			// them is false.
			LastPickPoint = new sdGeometry.Point3D(Double.NaN, Double.NaN, Double.NaN);

			IsSnapped = true;
			IsGridVisible = true;
			IsOrbitEnabled = true;
			IsSelectionEnabled = true;
			IsDragEnabled = true;

			LastViewPoint = new sdGeometry.Point3D();
			LastWorldPoint = new sdGeometry.Point3D();
			LastScreenPoint = new sdGeometry.Point2D();
			ScreenAnchor = new sdGeometry.Point2D();

			DisplayOrigin = new sdGeometry.Point3D(0, 0, 0);
			PickPoint = new sdGeometry.Point3D(0, 0, 0);
			SnapDistance = 5;
			ResolutionLevel = 15;

			PointSizeValue = 1;
			ShowHatch = true;
			IsMatrixDirty = true;

			LineScale = 1d;

			LineTypeList = new System.Collections.Generic.List<sdLineType>();
			CurrentLayerName = "Continuous";
			// Besides its name, this triple is the reference version that IsVersionSupported
			// compares against, and it is printed in the version-mismatch log lines.
			DefaultColorIndices = new int[] { 8, 4, 15 };
			DisplayTimer = new norvoTia.Time.TimeGetTimeObj();
			SelectionList = new List<sdSelectBase>();

			AnimationDuration = 3000;
			animateOrientation = new AnimateOrientation();

			DefaultLineWidth = 1f;
			ZoomRate = 0.25;
			OrbitSpeed = 10f;

			DampingFactor = 0.3f;
			orbitCenter = new sdGeometry.Point3D(0, 0, 0);
			FieldOfView = 30;
			CursorPosition = new sdGeometry.Point2D(0, 0);
			IsPerspective = true;

			LayoutIndex = 100000;
			IsAnimating2 = true;
			RedrawMode = 2;
			IsInitialized2 = true;


			rendererInterpreter = new RendererInterpreter();

			// The control must be stored before its handle is read and before the helpers below,
			// which receive this instance, are created.
			userControl = uc;
			hostHandle = userControl.HandleOwn;

			dimensionLabels = new DimensionLabelManager(this);
			Document = new ViewHistory.CommandHandler(this);


			document = new DocumentInternal(this);

			ArrowCursor = new sdOwnCursor();

			if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() == "fdw2008")
			{
				isLoaded = true;
			}
			HideLabel = false;

			new BugLogger("--------------------");
			string windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string localDir = System.IO.Path.Combine(windowsPath, "Torrito\\");
			if (!Directory.Exists(localDir))
			{
				Directory.CreateDirectory(localDir);
			}
			string path = System.IO.Path.Combine(localDir, "IDM");

			if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() == "fdw2008")
			{
				isLoaded = true;
			}

			// isLicenseFile reflects the registration store's enabled state, and every license
			// path below needs it together with a valid file.
			bool isLicenseFile = false;
			RegistrationStore registration = new RegistrationStore();
			registration.GetStatusValue();
			isLicenseFile = registration.IsEnabled();
			bool bOut;

			// A matching process name or an attached debugger takes the stricter path, which also
			// checks the hardware id. Every branch inside it returns, so License.txt is never
			// consulted there.
			if ((isLoaded == true) || (System.Diagnostics.Debugger.IsAttached))
			{
				bOut = ValidateLicenseFile(path);
				// If the file fails or registration is disabled, the label stays shown and the
				// display timer starts before returning.
				if ((!bOut) || (!isLicenseFile))
				{
					string sOut = "CHECK 1";
					new BugLogger(sOut);
					HideLabel = false;
					DisplayTimer.GetBeginTime();
					new BugLogger("--1111--------------------" + "---");
					return;
				}

				bOut = IsLicenseValid();
				if (bOut)
				{
					// The label is hidden only when the stored hardware id equals this machine's
					// id, unless IsLicense is false. CheckLicenseVersion can then override
					// HideLabel either way.
					HideLabel = IsHardwareIdMatch();
					if (!IsLicense)
					{
						HideLabel = false;
						string sOut = "CHECK 1B";
						new BugLogger(sOut);
					}

					CheckLicenseVersion("NOSSTB", "None Sensible");
				}
				else
				{
					HideLabel = false;
					string sOut = "CHECK 2";
					new BugLogger(sOut);
				}
				return;
			}
			else
			{
				// On the normal path, a valid file with registration enabled ends the check after
				// the version test. Otherwise control falls through to License.txt.
				bOut = ValidateLicenseFile(path);
				if (bOut)
				{
					if (isLicenseFile)
					{
						CheckLicenseVersion("NOSSTB", "None Sensible");
						return;
					}
				}
			}

			string dOut = AppDomain.CurrentDomain.BaseDirectory;
			string wdir=System.IO.Path.Combine(dOut, "License.txt");

			if (System.IO.File.Exists(wdir))
			{
				System.IO.StreamReader sr = new System.IO.StreamReader(wdir);
				string sEnscript = sr.ReadLine();
				string sLicense = StringCipher.Decrypt(sEnscript);
				sr.Close();
				char[] delimiter = new char[] { '.' };
				string[] time = null;

				// Only the first line is decrypted. It must split on '.' into at least three
				// parts, and TryParse leaves 0 in any part that is not a number.
				time = sLicense.Split(delimiter, 20);
				int[] timeInt = new int[3] { 0, 0, 0 };
				int.TryParse(time[0], out timeInt[0]);
				int.TryParse(time[1], out timeInt[1]);
				int.TryParse(time[2], out timeInt[2]);

				if (IsVersionSupported(timeInt))
				{
					HideLabel = true;
					return;
				}
				new BugLogger(StringTable.GetString2(24110) + DefaultColorIndices[0].ToString() + "." + DefaultColorIndices[1].ToString() + "." + DefaultColorIndices[2].ToString() + StringTable.GetString2(24150) + timeInt[0].ToString() + "." + timeInt[1].ToString() + "." + timeInt[2].ToString());
				HideLabel = false;
				return;
			}

			// Reached only when no license source succeeded, so the label stays shown and the
			// display timer starts.
			DisplayTimer.GetBeginTime();
			new BugLogger("CHECK 13");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CheckLicenseVersion(string tag, string description)
		{
			// Every entry keyed "0x4" is checked in order. The first one whose version is
			// supported sets HideLabel true and returns true. Each unsupported one logs the tag,
			// the reference triple, the description and the stored triple, then clears HideLabel.
			// Returns false when none match.
			int count = LicenseStore.GetEntries().Count; for (int i = 0; i < count; i++)
			{
				string key = LicenseStore.GetEntries().GetKey(i).ToString();
				string t = LicenseStore.GetEntries().GetByIndex(i).ToString();
				if (key == "0x4")
				{
					char[] delimiter = new char[] { '.' };
					string[] time = null;

					time = t.Split(delimiter, 20);
					int[] timeInt = new int[3] { 0, 0, 0 };
					int.TryParse(time[0], out timeInt[0]);
					int.TryParse(time[1], out timeInt[1]);
					int.TryParse(time[2], out timeInt[2]);

					bool isSupported = IsVersionSupported(timeInt);
					if (isSupported)
					{
						HideLabel = true;
						return true;
					}
					else
					{
						new BugLogger(tag + ":" + DefaultColorIndices[0].ToString() + "." + DefaultColorIndices[1].ToString() + "." + DefaultColorIndices[2].ToString() + description + ":" + timeInt[0].ToString() + "." + timeInt[1].ToString() + "." + timeInt[2].ToString());
						HideLabel = false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Compares the reference triple with version, using element 2 first, then 0, then 1, and
		/// returns true when version is equal or newer. With reference {8,4,15}: {8,4,15} gives
		/// true (all equal), {9,0,14} gives false (15 &gt; 14), and {1,0,16} gives true (15 &lt;
		/// 16).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsVersionSupported(int[] version)
		{
			if (DefaultColorIndices[2] > version[2]) return false;
			if (DefaultColorIndices[2] < version[2]) return true;
			if (DefaultColorIndices[0] > version[0]) return false;
			if (DefaultColorIndices[0] < version[0]) return true;
			if (DefaultColorIndices[1] > version[1])
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Picks objects under the aperture, gathers snap candidates, and stores the candidate
		/// nearest to point in screen space into Osnap. Returns false at once when object snap is
		/// off or picking yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool SnapToObjects(sdGeometry.Point2D point, int aperture, System.Collections.Generic.List<sdSelectBase> candidates)
		{
		
			if (!ObjectSnap)
			{
				return false;
			}
			System.Collections.Generic.List<sdSelectBase> lst = Renderer.colorPickingManyObject(point, aperture, candidates);
			if (lst == null)
			{
				return false;
			}
			sdGeometry.Point3DList lstPoint = new sdGeometry.Point3DList();
			sdGeometry.Point3DList pntList = new sdGeometry.Point3DList();
			ArrayList lstOSnap = new ArrayList();
			sdViewport viewport = GetActiveViewport();

			viewport.GetSnapToEx(point, aperture, lst);

			bool snapped = false;
			// After the viewport's snap pass, a typed Osnap becomes the first candidate.
			if (Osnap.Type != OSnapType.none)
			{
				lstPoint.Add(Osnap.WorldPoint);
				lstOSnap.Add(Osnap);
				snapped = true;
			}
			if (lst == null)
			{
				return snapped;
			}
			// Pairwise intersections cost n(n-1)/2 tests, for example 1225 for 50 objects. Above
			// 50 objects the nearest-candidate pass is skipped and only the earlier Osnap result
			// counts.
			if (lst.Count <= 50)
			{
				if (Osnap.Intersection)
				{
					for (int i = 0; i < lst.Count; i++)
					{
						sdSelectBase so1 = lst[i];
						for (int j = i + 1; j < lst.Count; j++)
						{
							sdSelectBase so2 = lst[j];
							pntList.Clear();
							(so1 as sdBase).AddSnapPointList(so2, pntList);
							for (int k = 0; k < pntList.Count; k++)
							{
								lstPoint.Add(pntList[k]);
								sdObjectSnap snap = new sdObjectSnap(this);
								snap.Type = OSnapType.intersection;
								snap.WorldPoint = pntList[k];
								lstOSnap.Add(snap);
								
							}
						}
					}
				}
				// The first candidate is always accepted, and later ones replace it only when
				// strictly closer, so ties keep the earlier candidate. Distances are measured in
				// window x and y after projecting each world point.
				sdGeometry.Point3D windowPoint;
				sdGeometry.Point2D screenPoint;
				double dbDistance = 0;
				for (int i = 0; i < lstOSnap.Count; i++)
				{
					sdObjectSnap os = lstOSnap[i] as sdObjectSnap;

					windowPoint = Renderer.GetWindowPointEx(os.WorldPoint);
					screenPoint = new sdGeometry.Point2D(windowPoint.x, windowPoint.y);
					double distance = screenPoint.Distance(point);
					if (i == 0)
					{
						dbDistance = distance;
						Osnap.Type = os.Type;
						Osnap.WorldPoint = os.WorldPoint;
						snapped = true;
					}
					else
					{
						if (distance < dbDistance)
						{
							dbDistance = distance;
							Osnap.Type = os.Type;
							Osnap.WorldPoint = os.WorldPoint;
							snapped = true;
						}
					}
				}
			}

			// Every selected object is told its geometry changed after snapping, whether or not a
			// snap was found.
			for (int i = 0; i < SelectionList.Count; i++)
			{
				sdBase obj = SelectionList[i] as sdBase;
				if (obj != null)
				{
					obj.OnGeometryChanged();
				}
			}
			lst.Clear();
			for (int i = 0; i < lstOSnap.Count; i++)
			{
				lstOSnap[i] = null;
			}
			lstOSnap.Clear();
			lstPoint.Clear();
			pntList.Clear();
			return snapped;
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsLicenseValid()
		{
			return LicenseStore.IsValid();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ValidateLicenseFile(string path)
		{
			if (!System.IO.File.Exists(path))
			{
				return false;
			}
			System.IO.StreamReader sr = new System.IO.StreamReader(path);
			string sEnscript = sr.ReadLine();
			sr.Close();
			byte[] dataStream = System.Convert.FromBase64String(sEnscript);

			LicenseStore.Load(dataStream);

			if (!LicenseStore.IsValid())
			{
				return false;
			}
			int[] timeInt = new int[3] { 0, 0, 0 };

			for (int i = 0; i < LicenseStore.GetEntries().Count; i++)
			{
				string key = LicenseStore.GetEntries().GetKey(i).ToString();
				string t = LicenseStore.GetEntries().GetByIndex(i).ToString();
				if (key == "0x4")
				{
					char[] delimiter = new char[] { '.' };
					string[] time = null;

					time = t.Split(delimiter, 20);
					int.TryParse(time[0], out timeInt[0]);
					int.TryParse(time[1], out timeInt[1]);
					int.TryParse(time[2], out timeInt[2]);
					if (time.Length == 4)
					{
						int mean = -1;
						int.TryParse(time[3], out mean);
						if (mean != 0)
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}

			// A valid store with no "0x4" entry also passes.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsHardwareIdMatch()
		{
			LicenseStore.LoadHardwareInfo();

			string dHID = LicenseStore.License_HardwareID;

			string hID = GetHardwareId();
			if (dHID == hID)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetHardwareId()
		{
			return LicenseStore.GetHardwareId(false, true, false, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ActivatePrintTool()
		{
			GetActiveViewport();
			 ActiveTool = DrawToolType.Print;
			Tools[40].Initialize(this);
			 Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsAvailable()
		{
			return true;
		}

		/// <summary>
		/// For each style in both tables, maps (0,0,0) and (0,WireSize,0) through GetWorldPoint and
		/// stores their distance. The result is the world-space length of WireSize under the
		/// current view.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateTextStyleLimits()
		{
			sdGeometry.Point3D point1;
			sdGeometry.Point3D point2;
			for (int i = 0; i < TextStyles.FontStyles.Count; i++)
			{
				sdTextStyle style = TextStyles.FontStyles[i];
				point1 = GetWorldPoint(new sdGeometry.Point3D(0, 0, 0));
				point2 = GetWorldPoint(new sdGeometry.Point3D(0, style.WireSize, 0));
				style.SmallLimitWireTextSize = point1.Distance(point2);
			}
			for (int i = 0; i < defaultTextStyles.FontStyles.Count; i++)
			{
				sdTextStyle style = defaultTextStyles.FontStyles[i];
				point1 = GetWorldPoint(new sdGeometry.Point3D(0, 0, 0));
				point2 = GetWorldPoint(new sdGeometry.Point3D(0, style.WireSize, 0));
				style.SmallLimitWireTextSize = point1.Distance(point2);
			}
		}

		/// <summary>
		/// Reapplies the style named in each object's own style data to rotated dimensions, angular
		/// dimensions and leaders, collected in three separate passes over one reused list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public	void RegenDimension()
		{
			System.Collections.Generic.List<sdBase> list = new List<sdBase>();
			CollectObjectsOfType(typeof(sdDimRotated), list);

			for (int i = 0; i < list.Count; i++)
			{
				sdDimBase dim = list[i] as sdDimBase;
				sdDimStyle style = DimStyles.Find(dim.dimStyleData.Name);
				dim.SetDimStyle(style);
			}

			list.Clear();
			CollectObjectsOfType(typeof(sdDimAngular), list);
			for (int i = 0; i < list.Count; i++)
			{
				sdDimBase dim = list[i] as sdDimBase;
				sdDimStyle style = DimStyles.Find(dim.dimStyleData.Name);
				dim.SetDimStyle(style);
			}

			list.Clear();
			CollectObjectsOfType(typeof(sdLeader), list);
			for (int i = 0; i < list.Count; i++)
			{
				sdLeader leader = list[i] as sdLeader;
				sdDimStyle style = DimStyles.Find(leader.dimStyleSettings.Name);
				leader.SetDimStyle(style);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectObjectsOfType(Type type, List<sdBase> l)
		{
			// Block contents are gathered first. Top-level objects then match only by exact
			// runtime type, so subclasses of type are not collected.
			Blocks.CollectByType(type, l);

			for (int i = 0; i < Objects2.Count; i++)
			 {
				if (Objects2[i].GetType() == type)
				{
					l.Add(Objects2[i]);
				}
			}
		}

		/// <summary>
		/// Moves the listed objects that are in Objects2 to its end, visiting objList backwards, so
		/// their relative order is reversed. For example, objList [A,B] and Objects2 [A,X,B] give
		/// [X,B,A]. Objects not present, and repeated entries after the first removal, are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BringToFront(List<sdBase> objList)
		{
			if (Objects2.Count < 2)
			{
				return;
			}
			List<sdBase> aList = new List<sdBase>();
			for (int i = objList.Count - 1; i >= 0; i--)
			{
				if (Objects2.Contains(objList[i]))
				{
					aList.Add(objList[i]);
					Objects2.Remove(objList[i]);
				}
			}
			for (int i = 0; i < aList.Count; i++)
			{
				Objects2.Add(aList[i]);
			}
		}

		/// <summary>
		/// Moves the listed objects to the front by inserting each at index 0 in list order, so
		/// they also end up reversed. For example, objList [A,B] and Objects2 [X,A,B] give [B,A,X].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SendToBack(List<sdBase> objList)
		{
			if (Objects2.Count < 2)
			{
				return;
			}
			List<sdBase> aList = new List<sdBase>();
			for (int i = 0; i < objList.Count; i++)
			{
				if (Objects2.Contains(objList[i]))
				{
					aList.Add(objList[i]);
					Objects2.Remove(objList[i]);
				}
			}
			for (int i = 0; i < aList.Count; i++)
			{
				Objects2.Insert(0, aList[i]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCursor(bool IsEnter)
		{
			{
				// The arrow cursor is applied only on enter and only when no custom cursor object
				// exists.
				if (IsEnter)
					if (CustomCursor == null)
						userControl.SetCursor(ArrowCursor.cursor);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Text styles release their renderer resources before the renderer itself is
				// disposed, so this order must hold. Nulling each field makes a repeated call skip
				// the released parts.
				if (DefaultTextStyle != null)
				{
					DefaultTextStyle.ReleaseFromRenderer(Renderer);
					DefaultTextStyle = null;
					measureString.Dispose();
				}
				if (currentBitTextStyle != null)
				{
					currentBitTextStyle.ReleaseFont(Renderer);
					currentBitTextStyle = null;
				}
				ReleaseAll();
				if (Renderer != null)
					Renderer.Dispose(true);
				Renderer = null;
				if (clipPlanes != null)
				{
					clipPlanes.ReleasePlanes();
				}
				clipPlanes = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ForwardMouseMove(sdMouseEventArgs e)
		{
			// Mouse moves reach the drawn cursor and polar tracking only while the control shows
			// the arrow cursor.
			if (userControl.GetCursor() == ArrowCursor.cursor)
			{
				GetCursorObject().MouseMove(e);
				Polar.MouseMove(e);
				GetCursorObject().drawCursor = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MoveCursorTo(norvoTia.sdGeometry.Point3D point)
		{
			if (userControl.GetCursor() == ArrowCursor.cursor)
			{
				GetCursorObject().worldPosition = point;
				GetCursorObject().drawCursor = false;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetCursorPoint(sdGeometry.Point3D point, double animationTime)
		{
			// Moves the drawn cursor and the active dimension to point and records it as the last
			// pick point.
			MoveCursorTo(point);
			activeDimension.MoveTo(point);
			LastPickPoint = point;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetCursorTracking()
		{
			activeDimension.RefreshXor();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCustomCursor(CursorType cursor)
		{
			// Pan and custom cursors always share the same type. Choosing none restores the drawn
			// crosshair at the last mouse position under the arrow cursor, while any other type
			// hides the crosshair and shows that system cursor.
			PanCursor.cursor = cursor;
			CustomCursor.cursor = cursor;
			if (CustomCursor.cursor == CursorType.none)
			{
				GetCursorObject().MouseMove(lastMouseArgs);
				userControl.SetCursor(ArrowCursor.cursor);
			}
			else
			{
				GetCursorObject().HideCursor();
				userControl.SetCursor(cursor);
			}
		}
	}
}
