using System.Runtime.ConstrainedExecution;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.Main;
using norvoTia.Objects;
using Licensing3;
namespace norvoTia.Visual;

/// <summary>
/// Defines an object that can be used to draw rubberband lines. To draw with this class,
/// use the following code.
/// <code>
/// Dim rb As New sdRubberXor
/// rb.Start(...)
/// rb.DrawObject(...)
/// rb.MouseMove(...)
/// rb.End
/// </code>
/// </summary>
[Serializable, LicenseProvider(typeof(LicenseKeyProvider))]
public class RubberXor
{
    /// <summary>
    /// Delegate function called when mouse moves on the DrawArea.
    /// </summary>
    public delegate void RubberXorMouseMove(RubberXor Sender, norvoTia.sdGeometry.Point2D pt);

    /// <summary>
    /// Occurs when the mouse move on the DrawArea.
    /// </summary>
    public event RubberXorMouseMove mouseMove;

    /// <summary>
    /// Associated sdDrawArea object.
    /// </summary>
    internal sdDrawArea drawArea;

    /// <summary>
    /// List of sdObject to be draw as rubber bands.
    /// </summary>
    internal System.Collections.Generic.List<norvoTia.Objects.sdBase> entities;

    /// <summary>
    /// True if rubber bands are previously drawn.
    /// </summary>
    internal bool isDrawn;

    /// <summary>
    /// True if new rubber band object was drawn.
    /// </summary>
    bool newObjectDrawn;

    internal static int instanceCount;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static RubberXor()
    {
        LicenseManager.Validate(typeof(RubberXor));
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="d">Draw area where rubber band is drawn.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RubberXor(sdDrawArea d)
    {
        entities = new System.Collections.Generic.List<norvoTia.Objects.sdBase>();
        drawArea = d;
    }

    /// <summary>
    /// Starts drawing rubber band objects.
    /// </summary>
    /// <param name="obj">List of sdBase drawn as rubber bands.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start(List<sdBase> obj)
    {
        // Replaces any previous preview list; isDrawn is reset so the first XOR pass draws instead
        // of erasing.
        isDrawn = false;
        entities.Clear();
        entities.AddRange(obj);
    }

    /// <summary>
    /// Ends the rubber band drawing. This method should be called after Start method.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void End()
    {
        isDrawn = false;
        entities.Clear();
    }

    /// <summary>
    /// Removes drawn rubber bands.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveExisting()
    {
        if (isDrawn)
        {
            // In XOR mode drawing the same entities a second time erases them, so this call
            // removes the previous preview.
            drawArea.PreviewObjects(entities);
            isDrawn = false;
        }
    }

    /// <summary>
    /// Draws rubber band objects.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DrawObject()
    {
        drawArea.PreviewObjects(entities);
        isDrawn = true;
    }

    /// <summary>
    /// Exexutes when mouse moves.
    /// </summary>
    /// <param name="pt">Cursor location in the DxDy space.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MouseMove(norvoTia.sdGeometry.Point2D pt)
    {
        newObjectDrawn = false;

        if (drawArea.RealtimeUpdate)
        {

            // With no handler, nothing changes, so newObjectDrawn stays false and Drawing skips
            // the entities.
            if (mouseMove is not null)
            {
                newObjectDrawn = true;
                mouseMove(this, pt);

                // If auto-refresh mode, the draw area is updated in the main event loop
                // to improve painting performance
                if (!drawArea.AutoRefresh())
                {
                    drawArea.Refresh();
                }
            }
        }
        else
        {
            // Without XOR the whole scene is repainted quickly, then the preview and path entities
            // are drawn on top with stipple and lighting off.
            if (!sdDrawArea.XORMode)
            {
                if (mouseMove is not null)
                {
                    mouseMove(this, pt);
                    drawArea.RefreshQuick();
                    drawArea.Renderer.DisableLineStipple();
                    drawArea.Renderer.DisableLight();

                    // Draw preview entities
                    int i;
                    for (i = 0; i < entities.Count; i++)
                    {
                        drawArea.DrawEntity(entities[i]);
                    }

                    // Draw path entities
                    for (i = 0; i < drawArea.EventRouter.Items.Count; i++)
                    {
                        drawArea.DrawEntity(drawArea.EventRouter.Items[i]);
                    }

                    drawArea.UpdateScene();
                }
            }
            else
            {
                // Erase the old XOR image before the handler moves the entities, then draw them at
                // the new position.
                if (isDrawn)
                {
                    drawArea.PreviewObjects(entities);
                }

                if (mouseMove is not null)
                {
                    mouseMove(this, pt);
                    drawArea.PreviewObjects(entities);
                    isDrawn = true;
                }
            }
        }
    }

    /// <summary>
    /// Draws rubbed bands. This method should be added to the Drawing event of the drawarea.
    /// </summary>
    /// <param name="render">A sdRender object.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Drawing(norvoTia.External.Rendering.sdRenderMisc render)
    {
        // Only draws after a MouseMove in realtime mode that actually called the handler; depth
        // testing is off so previews show over existing geometry.
        if (drawArea.RealtimeUpdate && newObjectDrawn)
        {
            render.DisableDepthTest();

            for (int i = 0; i < entities.Count; i++)
            {
                drawArea.DrawEntity(entities[i]);
            }

            render.EnableDepthTest();
        }
    }

    /// <summary>
    /// Redraws the given entities in the XOR mode.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RedrawExistingDrawing()
    {
        drawArea.PreviewObjects(entities);
        isDrawn = true;
    }

    /// <summary>
    /// After this call the object cannot be used; every member that touches drawArea or entities
    /// would throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void Release()
    {
        drawArea = null;
        entities.Clear();
        entities = null;
    }
}
