/*
 * Groups a scene's holder objects by the type of the object each one wraps and runs transform,
 * measurement and drawing passes over those groups. Objects is the master list, and
 * CategorizeObjects copies each holder from it into at most one category list. TransformAll pushes
 * a matrix to every holder and face, then rebuilds PolygonData from FaceObjects, and that buffer
 * is what RenderLitPolygon and RenderPolygonWire draw. ClearObjects empties the master and
 * category lists together, so CategorizeObjects must run again after Objects is refilled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using PointHolders;
using System.Collections;

using norvoTia.Frustum;
using OffsetTools;
using norvoTia.Diagnostics;

namespace SceneObjects {
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class ObjectGroups {
		internal List<sdBase> BaseObjects;
		/// <summary>
		/// Shared vertex, normal and texture-coordinate buffer that TransformAll rebuilds from
		/// FaceObjects; the render methods skip drawing while its VertexBuffer is null.
		/// </summary>
		internal DxfExport.FaceMeshes.FaceMeshBuffer PolygonData;

		internal List<sdHoldObj> AttributeObjects;

		internal ArrayList FaceObjects;
		/// <summary>
		/// Master list; every entry is expected to be an sdHoldObj, because the loops cast with as
		/// and then call straight into the result.
		/// </summary>
		public ArrayList Objects;
		internal ArrayList TextObjects;
		internal ArrayList PolyhatchObjects;
		internal ArrayList DimensionObjects;
		internal ArrayList UnlitObjects;
		internal ArrayList PolyfaceObjects;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ObjectGroups() {
			BaseObjects = new List<sdBase>();
			PolygonData = new DxfExport.FaceMeshes.FaceMeshBuffer();

			AttributeObjects = new List<sdHoldObj>();

			FaceObjects = new ArrayList();
			Objects = new ArrayList();
			TextObjects = new ArrayList();
			PolyhatchObjects = new ArrayList();
			DimensionObjects = new ArrayList();
			UnlitObjects = new ArrayList();
			PolyfaceObjects = new ArrayList();
		}

		/// <summary>
		/// The static constructor runs once before the type is first used, and
		/// LicenseManager.Validate throws a LicenseException if the provider named on the class
		/// grants no valid license.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static ObjectGroups() {
			LicenseManager.Validate(typeof(ObjectGroups));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearObjects() {
			// References are released while Objects still holds the holders, before any list is
			// cleared.
			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;
				holdObj.ClearReferences();
			}

			FaceObjects.Clear();
			Objects.Clear();
			TextObjects.Clear();
			PolyhatchObjects.Clear();
			DimensionObjects.Clear();
			UnlitObjects.Clear();
			PolyfaceObjects.Clear();

			AttributeObjects.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IntersectsFrustum(sdFrustumClass frustum) {
			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;

				// Returns at the first holder whose CullFrustum is true, so an empty Objects list
				// yields false.
				if (holdObj.CullFrustum(frustum)) {
					return true;
				}
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal norvoTia.sdGeometry.Point3D GetFirstPoint() {
			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;

				// Frozen holders are passed over; if every holder is frozen or the list is empty,
				// the origin is returned.
				if (!holdObj.IsEffectivelyFrozen()) {
					return holdObj.GetTransformedFirstPoint();
				}
			}

			return new norvoTia.sdGeometry.Point3D(0d, 0d, 0d);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TransformAll(norvoTia.sdGeometry.sdMatrix matrix) {
			foreach (sdHoldObj holdObj in Objects) {
				holdObj.UpdateDisplayMatrix(matrix);
			}

			// Face holders get the same matrix before the polygon buffer is rebuilt from them.
			TransformAttributes(matrix);

			PolygonData.BuildFromHoldObjects(FaceObjects, false, matrix);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TransformAttributes(norvoTia.sdGeometry.sdMatrix matrix) {
			// Works on FaceObjects, not AttributeObjects, handing each face holder the matrix
			// through SetTransform.
			for (int i = 0; i < FaceObjects.Count; i++) {
				sdHoldObj holdObj = FaceObjects[i] as sdHoldObj;
				holdObj.SetTransform(matrix);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CategorizeObjects() {
			// Lists are appended to and never cleared here, so a second call without ClearObjects
			// adds each holder again. The first matching test wins, which is why a dimension that
			// is also unlit geometry always lands in DimensionObjects. A holder that matches no
			// test joins no category list.
			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;

				if (holdObj.pObj is sdAttribute) {
					AttributeObjects.Add(holdObj);
				}
				else if (holdObj.pObj is norvoTia.Interface.IText) {
					TextObjects.Add(holdObj);
				}
				else if (holdObj.pObj is sd3DFace) {
					FaceObjects.Add(holdObj);
				}
				else if (holdObj.pObj is sdPolyhatch) {
					PolyhatchObjects.Add(holdObj);
				}
				else if (holdObj.pObj is sdDimBase || holdObj.pObj is sdLeader) {
					DimensionObjects.Add(holdObj);
				}
				else if (holdObj.pObj is norvoTia.Interface.IUnlitGeometry && !(holdObj.pObj is sdDimBase) ||
					holdObj.pObj is sdImage) {
					UnlitObjects.Add(holdObj);
				}
				else if (holdObj.pObj is sdPolyface || holdObj.pObj is sdSolid) {
					PolyfaceObjects.Add(holdObj);
				}
			}

			SortPolyfacesByTransparency();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SortPolyfacesByTransparency() {
			// Stable partition: entries keep their relative order and translucent ones move to the
			// end, for example [A opaque, B transparency 128, C opaque] becomes [A, C, B].
			ArrayList arrayList = new ArrayList();
			ArrayList arrayList2 = new ArrayList();

			for (int i = 0; i < PolyfaceObjects.Count; i++) {
				sdlitPolyface sdlitPolyface = PolyfaceObjects[i] as sdlitPolyface;

				// Only sdlitPolyface entries whose Transparency is not 255 count as translucent;
				// any other entry stays in the front group.
				if (sdlitPolyface != null && sdlitPolyface.pObj.Transparency != 255) {
					arrayList2.Add(sdlitPolyface);
				}
				else {
					arrayList.Add(PolyfaceObjects[i]);
				}
			}


			PolyfaceObjects.Clear();
			PolyfaceObjects.AddRange(arrayList);
			PolyfaceObjects.AddRange(arrayList2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectPoints(ref norvoTia.sdGeometry.Point3D[] points) {
			norvoTia.sdGeometry.Point3DList pointList = new norvoTia.sdGeometry.Point3DList();

			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;
				holdObj.CollectPoints(pointList);
			}

			// With no points collected, the caller's array is left as it was rather than replaced
			// with an empty one.
			if (pointList.Count == 0) {
				return;
			}


			points = new norvoTia.sdGeometry.Point3D[pointList.Count];
			// Only Count elements are copied, because the list's backing array can be longer than
			// its contents.
			Array.Copy(pointList._array, 0, points, 0, pointList.Count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void FindExtremeVertices(BoundsProbe probe1, BoundsProbe probe2,
			BoundsProbe probe3, BoundsProbe probe4, sdFrustum frustum) {
			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;

				// PointHolder entries take no part in the extreme-vertex search.
				if (holdObj is PointHolder) {
					continue;
				}

				holdObj.FindExtremeVertices(probe1, probe2, probe3, probe4, frustum);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RenderLitPolygon(IRenderer renderer, bool lowDetail) {
			// Lighting is enabled even when there is no vertex buffer to draw.
			renderer.EnableLight();
			if (PolygonData.VertexBuffer != null)
				renderer.DrawExtensionPolygon(PolygonData.TexCoordBuffer, PolygonData.NormalBuffer, PolygonData.VertexBuffer,
					PolygonData.VertexCount);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RenderPolygonWire(IRenderer renderer, bool lowDetail) {
			if (PolygonData.VertexBuffer != null)
				renderer.DrawExtensionPolygonWire(PolygonData.TexCoordBuffer, PolygonData.NormalBuffer, PolygonData.VertexBuffer,
					PolygonData.VertexCount, lowDetail);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateAttributes() {
			for (int i = 0; i < AttributeObjects.Count; i++) {
				sdHoldObj holdObj = AttributeObjects[i];
				holdObj.RegenerateContent();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawAttributes(IRenderer renderer, bool lowDetail) {
			for (int i = 0; i < AttributeObjects.Count; i++) {
				sdHoldObj holdObj = AttributeObjects[i];
				holdObj.DrawAttribute(renderer, lowDetail);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawTextObjects(IRenderer renderer, bool lowDetail) {
			for (int i = 0; i < TextObjects.Count; i++) {
				sdHoldObj holdObj = TextObjects[i] as sdHoldObj;

				// In low detail each holder draws through DrawLeader, and otherwise through
				// DrawBody.
				if (lowDetail) {
					holdObj.DrawLeader(renderer, lowDetail);
				}
				else {
					holdObj.DrawBody(renderer);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawDimensions(IRenderer renderer, bool lowDetail) {
			for (int i = 0; i < DimensionObjects.Count; i++) {
				// Each dimension is drawn inside its own try block, so an exception is passed to
				// BugLogger and the remaining dimensions still draw.
				try {
					sdHoldObj holdObj = DimensionObjects[i] as sdHoldObj;

					if (lowDetail) {
						holdObj.DrawLeader(renderer, lowDetail);
					}
					else {
						holdObj.DrawBody(renderer);
					}
				}
				catch (Exception exception) {
					new BugLogger(exception);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawUnlitObjects(IRenderer renderer, bool lowDetail) {
			for (int i = 0; i < UnlitObjects.Count; i++) {
				sdHoldObj holdObj = UnlitObjects[i] as sdHoldObj;

				if (lowDetail) {
					holdObj.DrawLeader(renderer, lowDetail);
				}
				else {
					holdObj.DrawBody(renderer);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPolyfaces(IRenderer renderer, bool lowDetail) {
			for (int i = 0; i < PolyfaceObjects.Count; i++) {
				sdHoldObj holdObj = PolyfaceObjects[i] as sdHoldObj;
				holdObj.DrawWithLod(renderer, lowDetail);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SplitByOpacity(List<Drawing2.GouraudObject> translucent, List<Drawing2.GouraudObject> opaque) {
			for (int i = 0; i < PolyfaceObjects.Count; i++) {
				sdlitPolyface sdlitPolyface = PolyfaceObjects[i] as sdlitPolyface;
				// Entries that are not sdlitPolyface go to the opaque list only when they are
				// Solids.SolidObject, and all others are left out of both lists.
				if (sdlitPolyface == null) {
					if (PolyfaceObjects[i] is Solids.SolidObject) {
						opaque.Add(PolyfaceObjects[i] as Drawing2.GouraudObject);
					}
				}
				else {
					sdPolyface sdPolyface = sdlitPolyface.pObj as sdPolyface;
					// Index 3 of the OpenGL color is its alpha: 0.5 goes to translucent, while 0.9
					// or 0.95 goes to opaque. This test uses the line color alpha, not the
					// Transparency value that SortPolyfacesByTransparency checks.
					if (sdPolyface.LineColor._colorOgl[3] < 0.9) {
						translucent.Add(sdlitPolyface);
					}
					else {
						opaque.Add(sdlitPolyface);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawReflections(IRenderer renderer, bool lowDetail) {
			for (int i = 0; i < PolyfaceObjects.Count; i++) {
				sdHoldObj holdObj = PolyfaceObjects[i] as sdHoldObj;
				holdObj.DrawReflection(renderer, lowDetail);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawShadows(IRenderer renderer, bool lowDetail, List<int> indices) {
			for (int i = 0; i < PolyfaceObjects.Count; i++) {
				sdHoldObj holdObj = PolyfaceObjects[i] as sdHoldObj;
				// The same index list is passed to every polyface holder.
				holdObj.DrawShadow(renderer, lowDetail, indices);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPolyhatches(IRenderer renderer, bool lowDetail) {
			for (int i = 0; i < PolyhatchObjects.Count; i++) {
				sdHoldObj holdObj = PolyhatchObjects[i] as sdHoldObj;

				if (lowDetail) {
					holdObj.DrawLeader(renderer, lowDetail);
				}
				else {
					holdObj.DrawBody(renderer);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectHiddenObjects(ArrayList arrayList) {
			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;

				// Holders without a complex line style are collected and have needsRegen2 cleared,
				// while the rest are left out and flagged so that needsRegen2 is true.
				if (!holdObj.HasComplexLineStyle()) {
					arrayList.Add(holdObj);
					holdObj.needsRegen2 = false;
				}
				else {
					holdObj.needsRegen2 = true;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RefreshObjects() {
			// Reapplies the line pattern on every holder in the master list, whether or not it was
			// categorized.
			for (int i = 0; i < Objects.Count; i++) {
				sdHoldObj holdObj = Objects[i] as sdHoldObj;
				holdObj.ApplyLinePattern();
			}
		}
	}
}
