/*
 * Gathers renderable objects into a pair of reusable float buffers and passes them to an IRenderer
 * for drawing. Each Collect method scans its input and keeps objects that are not Frozen, also
 * dropping hidden ones when bVisState is true. It counts the space those objects need, grows the
 * buffers if that count exceeds capacity, then lets each kept object write into positions and
 * extensionPoints while advancing pointCount. The needsRebuild flag gates all of this: a pass runs
 * only while the flag is set and clears it once the buffers are filled, so the data persists
 * across draws until a caller sets the flag again.
 */
namespace Rendering.Batching
{
   using System ;
using System.ComponentModel ;
using System.Management ;
using System.Collections ;
using System.Collections.Generic ;
using System.Numerics ;



using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;

#region Entities
#pragma warning disable 1591
#region EntityDeclaration
[Serializable]
[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
internal class RenderBatch
{
  /// <summary>
  /// Scratch list holding the objects kept by the current collect pass; it is emptied at the start
  /// and end of every pass.
  /// </summary>
  internal ArrayList        pendingObjects ;
  internal float[]          extensionPoints ;
  internal float[]          positions ;
  internal int[]            indices ;
  /// <summary>
  /// Largest element count seen so far, not the array length; buffers are reallocated only when a
  /// new count exceeds it.
  /// </summary>
  internal int              capacity ;
  /// <summary>
  /// Number of entries written by the last pass, advanced by the objects' build calls through a ref
  /// parameter and passed to the renderer.
  /// </summary>
  internal int              pointCount ;
  /// <summary>
  /// Starts true in the constructor so the first collect pass does work; each pass returns at once
  /// while it is false.
  /// </summary>
  internal bool             needsRebuild ;
  internal bool             isDrawEnabled ;
  internal bool             isPickable ;


[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void ClearPending()
  {
    pendingObjects.Clear() ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void Release()
  {
    // pendingObjects may already be null from an earlier Release; after this call the collect
    // methods and ClearPending would dereference null, so the batch is not reused.
    if(pendingObjects != null)
      pendingObjects.Clear() ;
    pendingObjects = null ;
    extensionPoints = null ;
    positions = null ;
    indices = null ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal RenderBatch()
  {
    // Preallocates room for 10000 entries so typical passes add objects without regrowing the
    // list.
    pendingObjects = new ArrayList(10000) ;
    needsRebuild = true ;
    isDrawEnabled = true ;
    isPickable = true ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void ReadExtensionPoints()
  {
    if(extensionPoints == null)
      return ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void CollectHoldObjects(ArrayList pHoldObjs, bool bVisState)
  {
    if(needsRebuild == false)
      return ;

    int nObjCount = 0 ;
    // The list is cleared up front because an exception in an earlier pass could leave stale
    // entries.
    pendingObjects.Clear() ;

    if(bVisState)
    {
      int i ;
      for(i = 0 ; i < pHoldObjs.Count ; i++)
      {
        sdHoldObj pHO = pHoldObjs[i] as sdHoldObj ;
        sdBase pObj = pHO.pObj ;
   
        // With bVisState set, hidden objects are skipped as well as frozen ones; otherwise only
        // Frozen excludes an object.
        if(!pObj.IsHidden && !pObj.Frozen)
        {  
          pendingObjects.Add(pHO) ;
          // Each kept object adds its own vertex count to nObjCount instead of contributing one
          // per object.
          pHO.CountPatternVertices(ref nObjCount) ;
        }
      }
    }
    else
    {
      int i ;
      for(i = 0 ; i < pHoldObjs.Count ; i++)
      {
        sdHoldObj pHO = pHoldObjs[i] as sdHoldObj ;
        sdBase pObj = pHO.pObj ;
   
        if(!pObj.Frozen)
        {  
          pendingObjects.Add(pHO) ;
          pHO.CountPatternVertices(ref nObjCount) ;
        }
      }
    }

    pointCount = nObjCount ;
    if(nObjCount == 0)
    {
      // An empty pass still counts as done, so the flag is cleared and the existing buffers are
      // left as they were.
      needsRebuild = false ;
      pendingObjects.Clear() ;

      return ;
    }

    if(nObjCount > capacity)
    {
      capacity = nObjCount ;
      indices = null ;
      positions = null ;
      extensionPoints = null ;

      // Six floats per counted vertex, two three-component points each; for example 100 vertices
      // give 600 floats per array.
      positions = new float[capacity * 3 * 2] ;
      extensionPoints = new float[capacity * 3 * 2] ;
    }

    int nGlyph = 0 ;
    // pointCount held the vertex total only for the empty check; it is reset so the build calls
    // can advance it as they write.
    pointCount = 0 ;

    int ii ;
    for(ii = 0 ; ii < pendingObjects.Count ; ii++)
    {
      sdHoldObj pHO = pendingObjects[ii] as sdHoldObj ;
      sdBase pObj = pHO.pObj ;

      if(!pObj.Frozen)
      {
        // Each hold object is built with its own transform; nGlyph and pointCount carry the write
        // position from one object to the next.
        pHO.BuildWireLines(positions, extensionPoints, ref nGlyph, ref pointCount, pHO.transform) ;
      }
    }

    needsRebuild = false ;
    pendingObjects.Clear() ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void CollectBases(List<sdBase> pObjs, bool bVisState)
  {
    if(needsRebuild == false)
      return ;

    int nObjCount = 0 ;
    pendingObjects.Clear() ;
	
    int i ;
	  for(i = 0 ; i < pObjs.Count ; i++)
    {
      sdBase pObj = pObjs[i] ;

      // One test covers both visibility modes: Frozen always skips, and hidden skips only when
      // bVisState is true.
      if(pObj.Frozen == true || (bVisState && pObj.IsHidden))
        continue ;

      // Counts objects, not vertices, and ignores any object with an empty VertexList.
      if(pObj.VertexList.Count > 0)
      {
        nObjCount++ ;
        pendingObjects.Add(pObjs[i]) ;
      }
    }

    pointCount = nObjCount ;
    if(nObjCount == 0)
    {
      // Unlike the other collect methods, this path leaves needsRebuild true, so the next call
      // scans the list again.
      pendingObjects.Clear() ;

      return ;
    }

    if(nObjCount > capacity)
    {
      capacity = nObjCount ;
      indices = null ;
      positions = null ;
      extensionPoints = null ;

      // Three floats per kept object, one point each; for example 40 objects give 120 floats per
      // array.
      positions = new float[capacity * 3] ;
      extensionPoints = new float[capacity * 3] ;
    }

    int nGlyph = 0 ;
    pointCount = 0 ;

    for(i = 0 ; i < pendingObjects.Count ; i++)
    {
      sdBase pObj = pendingObjects[i] as sdBase ;

      pObj.WriteWireVertex(positions, extensionPoints, ref nGlyph, ref pointCount) ;
    }

    needsRebuild = false ;
    pendingObjects.Clear() ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void CollectTransformedBases(List<sdBase> pObjs, bool bVisState)
  {
    if(needsRebuild == false)
      return ;

    int nObjCount = 0 ;
    pendingObjects.Clear() ;

    if(bVisState)
    {

      int i ;
      for(i = 0 ; i < pObjs.Count ; i++)
      {
        sdBase pObj = pObjs[i] ;


        if(!pObj.IsHidden && !pObj.Frozen)
        {
          pendingObjects.Add(pObj) ;
          pObj.CountPatternVertices(ref nObjCount) ;
        }
      }
    }
    else
    {
      int i ;
      for(i = 0 ; i < pObjs.Count ; i++)
      {
        sdBase pObj = pObjs[i] ;
   
        if(!pObj.Frozen)
        {
          pendingObjects.Add(pObj) ;
          pObj.CountPatternVertices(ref nObjCount) ;
        }
      }
    }

    pointCount = nObjCount ;
    if(nObjCount == 0)
    {
      needsRebuild = false ;
      pendingObjects.Clear() ;

      return ;
    }

    if(nObjCount > capacity)
    {
      capacity = nObjCount ;
      indices = null ;
      positions = null ;
      extensionPoints = null ;

      positions = new float[capacity * 3 * 2] ;
      extensionPoints = new float[capacity * 3 * 2] ;
    }

    int nGlyph = 0 ;
    pointCount = 0 ;

    // One identity matrix, built once per pass, is shared by all objects, so their wire lines are
    // written without an extra transform.
    sdMatrix pIdMatrix = new sdMatrix() ;
    pIdMatrix.SetIdentity() ;
    int ii ;
    for(ii = 0 ; ii < pendingObjects.Count ; ii++)
    {
      sdBase pObj = pendingObjects[ii] as sdBase ;

      if(!pObj.Frozen)
      {
        pObj.BuildWireLines(positions, extensionPoints, ref nGlyph, ref pointCount, pIdMatrix) ;
      }
    }

    needsRebuild = false ;
    pendingObjects.Clear() ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void Draw(IRenderer pRenderer)
  {
    DrawExtensionPoints(pRenderer) ;
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void PrepareDraw(IRenderer pRenderer)
  {
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal void DrawExtensionPoints(IRenderer pRenderer)
  {
    // Sends the buffers together with pointCount.
    pRenderer.DrawExtensionPoints(extensionPoints, positions, pointCount);
  }

[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static RenderBatch()
	{
		// Runs once, before the class is first used; LicenseManager.Validate throws a
		// LicenseException when no valid license is granted, and that exception prevents the type
		// from being used.
		LicenseManager.Validate(typeof(RenderBatch));
	}
}
#endregion EntityDeclaration
#pragma warning restore 1591
#endregion Entities
}
