/*
 * Four sheet-metal drawing commands that keep no shared state. GussetCalc asks for a
 * right-triangle plate's legs and thickness, prints its area and a steel weight, then draws the
 * triangle with a label at a picked point. PunchPattern fills a closed curve with circles and
 * centre crosses, either on a grid or on a staggered grid. KFactor prints the K-factor of each
 * material in MaterialDatabase. GrainDir places double-headed grain arrows at picked points until
 * Enter is pressed. Geometry goes to layers returned by LayerHelper, and labels are built with
 * DimHelper.MakeText.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    // ============================================================
    // CmdGussetCalc — tính gusset plate weight + position
    // ============================================================
    public class CmdGussetCalc : Command
    {
        public override string EnglishName => "GussetCalc";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Cancelling the H or W prompt aborts the command, but cancelling the thickness prompt
            // falls back to 3.
            var gH=new GetNumber();gH.SetCommandPrompt("Chiều cao gusset (H, mm)");gH.SetDefaultNumber(50);gH.Get();
            if(gH.CommandResult()!=Result.Success)return gH.CommandResult();
            var gW=new GetNumber();gW.SetCommandPrompt("Chiều rộng gusset (W, mm)");gW.SetDefaultNumber(50);gW.Get();
            if(gW.CommandResult()!=Result.Success)return gW.CommandResult();
            var gT=new GetNumber();gT.SetCommandPrompt("Chiều dày (t, mm)");gT.SetDefaultNumber(3);gT.Get();
            double t=gT.CommandResult()==Result.Success?gT.Number():3;
            double h=gH.Number(),w=gW.Number();

            // Tính khối lượng
            double area=h*w/2.0;
            // The area is that of a right triangle with legs w and h. For H=50 and W=50 the area
            // is 1250; with t=3 the volume is 3750, which is then multiplied by the STEEL density.
            double weight=area*t*MaterialDatabase.GetDensity("STEEL");

            RhinoApp.WriteLine($"GussetCalc: H={h:F0}  W={w:F0}  t={t:F0}");
            RhinoApp.WriteLine($"  Area={area:F0} mm²  Weight={weight:F3} kg");

            // Vẽ gusset triangle tại vị trí click
            var gPt=new GetPoint();gPt.SetCommandPrompt("Vị trí đặt gusset");gPt.Get();
            // The results are printed before this prompt, so cancelling here leaves them in the
            // console but adds no geometry.
            if(gPt.CommandResult()!=Result.Success)return gPt.CommandResult();
            // Z is forced to 0 so the triangle lies in world XY whatever the elevation of the
            // picked point.
            Point3d origin=gPt.Point();origin.Z=0;

            // The right angle sits at the origin, with leg W along +X and leg H along +Y.
            // Repeating the origin as the fourth point closes the polyline.
            var tri=new Polyline(new[]{ origin, new Point3d(origin.X+w,origin.Y,0),
                new Point3d(origin.X,origin.Y+h,0), origin });
            var attr=new ObjectAttributes(){LayerIndex=RhinoTool.Core.Helpers.LayerHelper.Outline(doc)};
            var tAttr=new ObjectAttributes(){LayerIndex=RhinoTool.Core.Helpers.LayerHelper.Annotation(doc)};
            doc.Objects.AddPolyline(tri, attr);

            // (w/3, h/3) is the triangle's centroid, so a 50×50 gusset gets its label at
            // origin+(16.7, 16.7).
            var txt=DimHelper.MakeText($"GUSSET t={t:F0}\n{w:F0}×{h:F0}\n{weight:F3}kg",
                new Point3d(origin.X+w/3,origin.Y+h/3,0), 3.5, TextJustification.MiddleCenter);
            doc.Objects.AddText(txt, tAttr);
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    // ============================================================
    // CmdPunchPattern — đục lỗ theo pattern grid/stagger
    // ============================================================
    public class CmdPunchPattern : Command
    {
        public override string EnglishName => "PunchPattern";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn boundary curve
            var go=new GetObject();go.SetCommandPrompt("Chọn boundary của vùng đục lỗ");
            go.GeometryFilter=ObjectType.Curve;go.Get();
            if(go.CommandResult()!=Result.Success)return go.CommandResult();
            var boundary=go.Object(0).Curve();
            if(!boundary!.IsClosed){RhinoApp.WriteLine("PunchPattern: cần closed curve.");return Result.Failure;}

            // The diameter and margin prompts set no limits, and any cancelled number prompt falls
            // back to its default instead of ending the command.
            var gDia=new GetNumber();gDia.SetCommandPrompt("Đường kính lỗ (Ø)");gDia.SetDefaultNumber(6);gDia.Get();
            double dia=gDia.CommandResult()==Result.Success?gDia.Number():6;

            var gP=new GetNumber();gP.SetCommandPrompt("Pitch (khoảng cách tâm-tâm)");gP.SetDefaultNumber(15);gP.SetLowerLimit(0,true);gP.Get();
            double pitch=gP.CommandResult()==Result.Success?gP.Number():15;

            var gM=new GetNumber();gM.SetCommandPrompt("Khoảng cách mép tối thiểu (edge margin)");gM.SetDefaultNumber(10);gM.Get();
            double margin=gM.CommandResult()==Result.Success?gM.Number():10;

            var gOpt=new GetOption();gOpt.SetCommandPrompt("Kiểu xếp lỗ:");
            gOpt.AddOption("Grid"); int oi=gOpt.AddOption("Stagger");
            gOpt.Get();
            // If the option prompt is cancelled, Option() is null, stagger is false and the grid
            // layout is used.
            bool stagger=gOpt.Option()?.Index==oi;

            // Generate grid of circles inside boundary
            var bbox=boundary.GetBoundingBox(true);
            var attr=new ObjectAttributes(){LayerIndex=RhinoTool.Core.Helpers.LayerHelper.Outline(doc)};
            var centerAttr=new ObjectAttributes(){LayerIndex=RhinoTool.Core.Helpers.LayerHelper.Center(doc)};
            int count=0;

            // Hole centres are walked inside the bounding box shrunk by margin on every side. The
            // curve itself is not offset, so a centre can pass the Inside test yet sit closer than
            // margin to a non-rectangular boundary edge. The pitch prompt takes only a positive
            // pitch, so gx and gy always advance.
            for(double gx=bbox.Min.X+margin;gx<=bbox.Max.X-margin;gx+=pitch)
            {
                // The column parity comes from the distance to the bounding-box minimum, not from
                // a loop counter; rounding absorbs floating drift. The first column's offset
                // therefore depends on margin/pitch. With margin 10 and pitch 15, round(0.67)=1,
                // so the first column is shifted by 7.5; the next column at 25 gives round(1.67)=2
                // and is not shifted.
                int colIndex=(int)Math.Round((gx-bbox.Min.X)/pitch);
                double yOffset=stagger&&colIndex%2==1?pitch*0.5:0;
                for(double gy=bbox.Min.Y+margin+yOffset;gy<=bbox.Max.Y-margin;gy+=pitch)
                {
                    var pt=new Point3d(gx,gy,0);
                    // Containment is tested in the world XY plane. Only Inside is accepted, so a
                    // centre lying on the curve within tolerance is skipped, as is any centre
                    // outside.
                    var test=boundary.Contains(pt,Plane.WorldXY,doc.ModelAbsoluteTolerance);
                    if(test!=PointContainment.Inside) continue;
                    doc.Objects.AddCircle(new Circle(pt,dia/2), attr);
                    // Small cross at center
                    var (l1,l2)=RhinoTool.Core.Helpers.GeometryHelper.MakeCrosshair(pt,dia*0.6);
                    doc.Objects.AddLine(l1, centerAttr);
                    doc.Objects.AddLine(l2, centerAttr);
                    // The count covers only the holes actually placed, not every grid position
                    // that was walked.
                    count++;
                }
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"PunchPattern: {count} lỗ Ø{dia:F1}  pitch={pitch:F1}  {(stagger?"Stagger":"Grid")}");
            return Result.Success;
        }
    }

    // ============================================================
    // CmdKFactor — lookup K-factor table
    // ============================================================
    public class CmdKFactor : Command
    {
        public override string EnglishName => "KFactor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RhinoApp.WriteLine("╔═══════════════════════════════════════╗");
            RhinoApp.WriteLine("║          K-FACTOR TABLE                ║");
            RhinoApp.WriteLine("╠═══════════════╦═══════════════════════╣");
            // One row is printed per material. The name is left-aligned in 13 characters, so
            // longer names push the right border out.
            foreach(var mat in MaterialDatabase.Materials)
            {
                double k=MaterialDatabase.GetKFactor(mat);
                RhinoApp.WriteLine($"║  {mat,-13} ║  K = {k:F3}                 ║");
            }
            RhinoApp.WriteLine("╚═══════════════╩═══════════════════════╝");
            RhinoApp.WriteLine("Tip: Dùng lệnh BendCalc để tính với K-factor.");
            return Result.Success;
        }
    }

    // ============================================================
    // CmdGrainDir — đánh dấu hướng thớ trên flat pattern
    // ============================================================
    public class CmdGrainDir : Command
    {
        public override string EnglishName => "GrainDir";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn hướng thớ
            var go=new GetOption();go.SetCommandPrompt("Hướng thớ:");
            go.AddOption("Along_X"); int yi=go.AddOption("Along_Y");
            int ai=go.AddOption("Custom_angle");
            go.Get();
            // Along_X and a cancelled option both leave the angle at 0, and Along_Y gives 90. A
            // cancelled custom-angle prompt also keeps 0.
            double angle=0;
            if(go.Option()?.Index==yi) angle=90;
            else if(go.Option()?.Index==ai)
            {
                var gAng=new GetNumber();gAng.SetCommandPrompt("Góc hướng thớ (độ)");gAng.SetDefaultNumber(0);gAng.Get();
                if(gAng.CommandResult()==Result.Success) angle=gAng.Number();
            }
            // Vẽ arrow đánh dấu
            var attr=new ObjectAttributes(){LayerIndex=RhinoTool.Core.Helpers.LayerHelper.GetOrCreate(doc,"GRAIN_DIR",Color.FromArgb(100,200,255))};
            // Each pass places one marker. Enter or any other non-point result ends the loop, and
            // markers already added stay in the document.
            while(true)
            {
                var gp=new GetPoint();gp.SetCommandPrompt("Tâm panel để đặt ký hiệu thớ (Enter kết thúc)");
                gp.AcceptNothing(true);gp.Get();
                if(gp.CommandResult()==Result.Nothing|| gp.CommandResult()!=Result.Success) break;
                Point3d pt=gp.Point();
                // Vẽ mũi tên hướng thớ
                double len=20;
                double rad=angle*Math.PI/180.0;
                var dir=new Vector3d(Math.Cos(rad),Math.Sin(rad),0);
                // The shaft is 2*len = 40 long and centred on the picked point.
                Point3d start=pt-dir*len, end=pt+dir*len;
                doc.Objects.AddLine(new Line(start,end), attr);
                // Arrowhead
                Point3d ah=end-dir*5;
                // perp is dir rotated 90° anticlockwise in XY. At angle 0, dir=(1,0,0) and
                // perp=(0,1,0), so the end barbs run from end to end-(5,0)±(0,3).
                Vector3d perp=new Vector3d(-dir.Y,dir.X,0);
                doc.Objects.AddLine(new Line(end, ah+perp*3), attr);
                doc.Objects.AddLine(new Line(end, ah-perp*3), attr);
                // The start also gets barbs, pointing the other way, so the arrow is
                // double-headed.
                doc.Objects.AddLine(new Line(start, start+dir*5+perp*3), attr);
                doc.Objects.AddLine(new Line(start, start+dir*5-perp*3), attr);
                // The label is offset in +X and +Y from the point whatever the angle, and it is
                // placed at Z 0.
                var txt=DimHelper.MakeText($"GRAIN {angle:F0}°", new Point3d(pt.X+len+3,pt.Y+3,0), 3.5, TextJustification.BottomLeft);
                doc.Objects.AddText(txt, attr);
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
