using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.Utility;
using System.ComponentModel;

namespace norvoTia.Tools.Circle
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class CircleTool : sdTool
    {
        public sdTool[] SubTools;
        
        private CircleStage stage;
        
        private string lastOption = "";

        static CircleTool()
        {
            LicenseManager.Validate(typeof(CircleTool));
        }

        public CircleTool()
        {
        
            // Slots are indexed by CircleStage values cast to int, so every stage used here must
            // cast to an index below 3.
            SubTools = new sdTool[3];

            // Each sub-tool is constructed with this dispatcher passed in.
            SubTools[(int)CircleStage.Radius] = new CircleRadiusTools.CircleRadiusTool(this);
            SubTools[(int)CircleStage.Center] = new CircleCenterTools.CircleCenterTool(this);
            SubTools[(int)CircleStage.ThreePoint] = new ArcThreePointTools.ArcThreePointTool(this);

        }

        public override void Initialize(sdDrawArea sdraw)
        {
            base.Initialize(sdraw);
            stage = CircleStage.Radius;
        }

        public override void InitialAction(sdInterpreter inter)
        {
            stage = CircleStage.Radius;
            inter.UpdateCommandText("선택 또는 = [선형기본(L)/인터폴레이션Curve(I)/이격거리측정(D)/거리-고도곡선(E)/종단곡선(V)]:");
            inter.FillInputBox(lastOption);
        }

        public override void InputText(string text, sdInterpreter inter)
        {
            // The comparison is exact and case-sensitive, so "i" or " I" does not switch stages
            // and is forwarded to the current sub-tool instead.
            if (text == "I")
            {
                stage = CircleStage.Center;
                inter.UpdateCommandText("선택:");
                
                lastOption = "I";
                return;
            }
            if (text == "D")
            {
                stage = CircleStage.ThreePoint;
                inter.UpdateCommandText("선택:");
                lastOption = "D";
                return;
            }
            this.SubTools[(int)stage].InputText(text, inter);
        }

        public override void OnMouseDown(sdDrawArea sdraw, sdMouseEventArgs e)
        {
            this.SubTools[(int)stage].OnMouseDown(sdraw, e);

        }

        public override void OnMouseMove(sdDrawArea sdraw, sdMouseEventArgs e)
        {
            this.SubTools[(int)stage].OnMouseMove(sdraw, e);
        }

        public override void OnMouseUp(sdDrawArea sdraw, sdMouseEventArgs e)
        {
            this.SubTools[(int)stage].OnMouseUp(sdraw, e);
        }

        public override void KeyDown(sdDrawArea sdraw, sdKeyEventArgs e)
        {
            this.SubTools[(int)stage].KeyDown(sdraw, e);
        }
    }
}
