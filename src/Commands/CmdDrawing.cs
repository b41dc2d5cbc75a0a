/*
 * Adds drafting commands: weld marks, revision triangles, area and length reports, hatching, plot
 * weights, text find and replace, tolerance labels and unrolling of surfaces and breps into flat
 * panels. Each class is an independent Rhino command that prompts the user, builds geometry or
 * edits attributes, and adds the results to the document. Layer indexes come from LayerHelper and
 * text geometry from DimHelper.MakeText. Only CmdQRevision and CmdFPanel keep state, a static
 * counter that carries on from one run to the next within the same session. Placed symbols force Z
 * to 0, so they always sit on the world XY plane.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace RhinoTool.Commands
{
    // --- QWeld: ký hiệu mối hàn ---
    public class CmdQWeld : Command
    {
        public override string EnglishName => "QWeld";
        /// <summary>
        /// Draws a horizontal leader and a slanted arrow line from a shared point h to the left of
        /// the pick, with the chosen type name written above. For a pick at (10,20) with h=5, line1
        /// runs from (5,20) to (30,20) and line2 runs from (5,20) down to (-5,12).
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn loại mối hàn
            var types = new[] { "Fillet 3mm", "Fillet 5mm", "Fillet 6mm", 
                               "Butt Full Pen", "Plug Weld", "Seam Weld",
                               "TIG t=1.5", "MIG t=3.0" };
            RhinoApp.WriteLine("=== WELD TYPE ===");
            for (int i = 0; i < types.Length; i++)
                RhinoApp.WriteLine($"  [{i+1}] {types[i]}");

            var typeGet = new GetInteger();
            typeGet.SetCommandPrompt($"Chọn loại mối hàn (1-{types.Length})");
            // The limits are inclusive. The user enters a number from 1 to 8, so the array index
            // is that number minus one.
            typeGet.SetLowerLimit(1, false); typeGet.SetUpperLimit(types.Length, false);
            typeGet.SetDefaultInteger(1);
            typeGet.Get();
            // Cancel or any other non-success result ends the command before anything is drawn.
            if (typeGet.CommandResult() != Result.Success) return typeGet.CommandResult();
            var selected = types[typeGet.Number() - 1];

            // Điểm đặt ký hiệu
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm đặt ký hiệu hàn");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            var pt = gp.Point();

            // Vẽ ký hiệu ISO 2553 tại điểm đó (Fillet v)
            double h = 5; // kích thước cạnh
            var line1 = new Line(new Point3d(pt.X - h, pt.Y, 0), new Point3d(pt.X + h*4, pt.Y, 0));
            var line2 = new Line(new Point3d(pt.X - h, pt.Y, 0), new Point3d(pt.X - h*3, pt.Y - 8, 0));

            // Every piece of the symbol shares this attribute set, so all of it lands on the WELD
            // layer in orange.
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "WELD", System.Drawing.Color.FromArgb(255,128,0)) };
            doc.Objects.AddLine(line1, attr);
            doc.Objects.AddLine(line2, attr);

            // Text nội dung loại hàn
            var txt = DimHelper.MakeText(selected, new Point3d(pt.X, pt.Y + 3, 0), 3, TextJustification.Left | TextJustification.Bottom);
            doc.Objects.AddText(txt, attr);

            // Vẽ đa giác mark tại giao điểm (fillet mark quy ước ISO)
            if (selected.StartsWith("Fillet"))
            {
                // Closed triangle that returns to its start point. For a pick at (10,20) and h=5
                // its corners are (10,20), (15,25) and (15,20).
                var markPoly = new Polyline(new[] {
                    pt,
                    new Point3d(pt.X + h, pt.Y + h, 0),
                    new Point3d(pt.X + h, pt.Y, 0),
                    pt
                });
                doc.Objects.AddPolyline(markPoly, attr);
            }

            doc.Views.Redraw();
            return Result.Success;
        }
    }

    // --- QRevision: ký hiệu thay đổi ---
    public class CmdQRevision : Command
    {
        public override string EnglishName => "QRevision";
        private static int _revCount = 1;
        /// <summary>
        /// Draws a triangle with the current revision number inside and a "REV.n description" note
        /// to its right, then advances the counter. The counter is only incremented after a
        /// successful placement, so cancelling the point prompt does not use up a number.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt($"Vị trí ký hiệu Revision #{_revCount}");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            var pt = gp.Point();

            // Ngày hôm nay
            var today = System.DateTime.Now.ToString("yyyy-MM-dd");
            var gs = new GetString();
            gs.SetCommandPrompt("Nội dung revision (Enter=dùng ngày hôm nay)");
            gs.SetDefaultString(today);
            gs.AcceptNothing(true);
            gs.Get();
            // Any result other than Success, including cancel, falls back to today's date instead
            // of ending the command.
            var desc = gs.CommandResult() == Result.Success ? gs.StringResult() : today;

            // Vẽ ký hiệu revision: tiếng + số bên trong triangle
            double sz = 8;
            // With sz=8 the apex is 8 above the pick and the base runs 5.6 to each side. The
            // number sits at 2.8 above the base with a text height of 4.
            var tri = new Polyline(new[] {
                new Point3d(pt.X, pt.Y + sz, 0),
                new Point3d(pt.X - sz*0.7, pt.Y, 0),
                new Point3d(pt.X + sz*0.7, pt.Y, 0),
                new Point3d(pt.X, pt.Y + sz, 0)
            });
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "REVISION", System.Drawing.Color.Red) };
            doc.Objects.AddPolyline(tri, attr);
            var numTxt = DimHelper.MakeText(_revCount.ToString(), new Point3d(pt.X, pt.Y + sz*0.35, 0), sz*0.5, TextJustification.Center | TextJustification.Middle);
            doc.Objects.AddText(numTxt, attr);
            // The note starts sz+3 = 11 to the right of the pick, which clears the triangle's
            // right corner at 5.6.
            var descTxt = DimHelper.MakeText($"REV.{_revCount} {desc}", new Point3d(pt.X + sz + 3, pt.Y + sz*0.3, 0), 3, TextJustification.Left | TextJustification.Bottom);
            doc.Objects.AddText(descTxt, attr);

            _revCount++;
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    // --- QArea: tính diện tích ---
    public class CmdQArea : Command
    {
        public override string EnglishName => "QArea";
        /// <summary>
        /// Writes each closed curve's area at its centroid and prints the sum. Open curves, and
        /// curves whose area cannot be computed, are skipped without any message and are left out
        /// of the total.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn closed curves để tính diện tích");
            go.GeometryFilter = ObjectType.Curve;
            go.EnablePreSelect(true, true);
            // A minimum of 1 and a maximum of 0 lets the user pick any number of curves, but at
            // least one.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            double total = 0;
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            foreach (var objRef in go.Objects())
            {
                var crv = objRef.Curve();
                if (crv == null || !crv.IsClosed) continue;
                var amp = AreaMassProperties.Compute(crv);
                if (amp == null) continue;
                // The label and the total assume millimetre model units. The m² figure divides by
                // 1e6, so 2,500,000 mm² prints as 2.500000 m².
                double area = amp.Area;
                total += area;

                // Text ghi diện tích tại tâm
                var ct = amp.Centroid;
                // Z is dropped from the centroid, so labels for curves off the XY plane still land
                // on it.
                var txt = DimHelper.MakeText($"A={area:F2} mm²", new Point3d(ct.X, ct.Y, 0), 3.5, TextJustification.Center | TextJustification.Middle);
                doc.Objects.AddText(txt, attr);
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"QArea: Tổng diện tích = {total:F2} mm²  ({total/1e6:F6} m²)");
            return Result.Success;
        }
    }

    // --- QLength: tổng chiều dài curves ---
    public class CmdQLength : Command
    {
        public override string EnglishName => "QLength";
        /// <summary>
        /// Sums the lengths of every selected curve, open or closed. It only prints the result and
        /// adds nothing to the document. For example, 1500 mm also prints as 1.5000 m.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn curves để đo tổng chiều dài");
            go.GeometryFilter = ObjectType.Curve;
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            double total = 0;
            int count = 0;
            foreach (var objRef in go.Objects())
            {
                var crv = objRef.Curve();
                if (crv != null) { total += crv.GetLength(); count++; }
            }
            RhinoApp.WriteLine($"QLength: {count} curves  Tổng = {total:F2} mm  ({total/1000:F4} m)");
            return Result.Success;
        }
    }

    // --- QHatch: chuẩn pattern hatch ---
    public class CmdQHatch : Command
    {
        public override string EnglishName => "QHatch";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn closed curves để hatch");
            go.GeometryFilter = ObjectType.Curve;
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // Chọn pattern
            var patterns = new List<string>();
            foreach (var p in doc.HatchPatterns) patterns.Add(p.Name);
            // This fallback list is used only when the document has no hatch patterns. The chosen
            // name is still looked up in the document table further down.
            if (patterns.Count == 0) { patterns.Add("Solid"); patterns.Add("ANSI31"); patterns.Add("ANSI32"); patterns.Add("Grid"); }

            RhinoApp.WriteLine("=== HATCH PATTERNS ===");
            // Unlike the other menus, this list is numbered from 0, so the entered number indexes
            // the list directly.
            for (int i = 0; i < patterns.Count; i++)
                RhinoApp.WriteLine($"  [{i}] {patterns[i]}");

            var patGet = new GetInteger();
            patGet.SetCommandPrompt($"Chọn pattern (0-{patterns.Count-1})");
            patGet.SetLowerLimit(0, false); patGet.SetUpperLimit(patterns.Count-1, false);
            patGet.SetDefaultInteger(0);
            patGet.Get();
            if (patGet.CommandResult() != Result.Success) return patGet.CommandResult();

            var gs = new GetNumber();
            gs.SetCommandPrompt("Scale của hatch");
            gs.SetDefaultNumber(1);
            gs.Get();
            // Cancelling the scale or angle prompt does not end the command. It falls back to
            // scale 1 and angle 0.
            double scale = gs.CommandResult() == Result.Success ? gs.Number() : 1.0;

            var ga = new GetNumber();
            ga.SetCommandPrompt("Góc xoay hatch (độ)");
            ga.SetDefaultNumber(0);
            ga.Get();
            // RhinoCommon takes the rotation in radians. For example, 45 degrees becomes about
            // 0.7854.
            double angle = ga.CommandResult() == Result.Success ? ga.Number() * System.Math.PI / 180.0 : 0.0;

            string patName = patterns[patGet.Number()];
            int patIndex = doc.HatchPatterns.Find(patName, true);
            // Open curves are dropped here. The remaining closed curves go to Hatch.Create
            // together, so the number of hatches reported can differ from the number of curves
            // picked.
            var curves = go.Objects().Select(r => r.Curve()).Where(c => c != null && c.IsClosed).ToArray();
            var hatches = Hatch.Create(curves, patIndex, angle, scale, doc.ModelAbsoluteTolerance);
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Hatch(doc) };
            foreach (var h in hatches)
                doc.Objects.AddHatch(h, attr);

            doc.Views.Redraw();
            RhinoApp.WriteLine($"QHatch: {hatches.Length} hatch objects [{patName}]");
            return Result.Success;
        }
    }

    // --- QLineWeight: gán lineweight theo kiểu ---
    public class CmdQLineWeight : Command
    {
        public override string EnglishName => "QLineWeight";
        /// <summary>
        /// Each pair is a display name and a weight in hundredths of a millimetre.
        /// </summary>
        private static readonly (string, int)[] Presets = {
            ("Thin 0.13mm", 13), ("Default 0.25mm", 25), ("Medium 0.35mm", 35),
            ("Thick 0.50mm", 50), ("Bold 0.70mm", 70), ("Extra 1.00mm", 100)
        };
        /// <summary>
        /// Sets the same plot weight on every selected object of any type and switches its plot
        /// weight source to the object, so layer settings no longer control it.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn objects cần gán lineweight");
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            RhinoApp.WriteLine("=== LINEWEIGHT PRESET ===");
            for (int i = 0; i < Presets.Length; i++)
                RhinoApp.WriteLine($"  [{i+1}] {Presets[i].Item1}");

            var gi = new GetInteger();
            gi.SetCommandPrompt($"Chọn lineweight (1-{Presets.Length})");
            gi.SetLowerLimit(1, false); gi.SetUpperLimit(Presets.Length, false);
            // Default 2 selects "Default 0.25mm".
            gi.SetDefaultInteger(2);
            gi.Get();
            if (gi.CommandResult() != Result.Success) return gi.CommandResult();

            var (name, mm100) = Presets[gi.Number() - 1];
            foreach (var objRef in go.Objects())
            {
                var obj = objRef.Object();
                // Preset values are in hundredths of a millimetre, so 25 becomes a plot weight of 0.25.
                obj.Attributes.PlotWeight = mm100 * 0.01;
                obj.Attributes.PlotWeightSource = ObjectPlotWeightSource.PlotWeightFromObject;
                // Attribute edits made through the object only reach the document when
                // CommitChanges runs.
                obj.CommitChanges();
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"QLineWeight: {go.ObjectCount} objects → {name}");
            return Result.Success;
        }
    }

    // --- QTextFind: tìm và thay text ---
    public class CmdQTextFind : Command
    {
        public override string EnglishName => "QTextFind";
        /// <summary>
        /// Replaces every occurrence of a string in the plain text of each text object in the
        /// document. The count is of objects changed, not of occurrences. For example, with find
        /// "A-" and replace "B-", "A-1 A-1" becomes "B-1 B-1" and counts as 1.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gf = new GetString();
            gf.SetCommandPrompt("Tìm text (Find)");
            gf.Get();
            // An empty find string is not accepted, because the prompt does not allow nothing
            // here.
            if (gf.CommandResult() != Result.Success) return gf.CommandResult();

            var gr = new GetString();
            gr.SetCommandPrompt("Thay thế bằng (Replace with)");
            gr.AcceptNothing(true);
            gr.Get();
            if (gr.CommandResult() == Result.Cancel) return Result.Cancel;
            // Enter on the replacement means delete the found text.
            string replaceWith = gr.CommandResult() == Result.Success ? gr.StringResult() : "";

            string find = gf.StringResult();
            int count = 0;

            foreach (var obj in doc.Objects)
            {
                // Both checks must pass: the object type filter and the cast to TextObject. Other
                // annotation kinds, such as dimensions, are left untouched.
                if (obj.ObjectType != ObjectType.AnnotationText) continue;
                var txtObj = obj as TextObject;
                if (txtObj == null) continue;
                string cur = txtObj.TextGeometry.PlainText;
                // Contains and Replace with a string argument compare ordinally, so matching is
                // case-sensitive.
                if (cur.Contains(find))
                {
                    txtObj.TextGeometry.PlainText = cur.Replace(find, replaceWith);
                    txtObj.CommitChanges();
                    count++;
                }
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"QTextFind: thay thế {count} text objects.");
            return Result.Success;
        }
    }

    // --- QTolerance: chuẩn hóa tolerance ---
    public class CmdQTolerance : Command
    {
        public override string EnglishName => "QTolerance";
        private static readonly string[] TolerancePresets = {
            "±0.1", "±0.2", "±0.3", "±0.5", "±1.0", "±2.0",
            "+0/-0.5", "+0.5/-0", "H7", "h6", "H8/f7", "ISO 2768-m"
        };
        /// <summary>
        /// Places one tolerance label repeatedly at as many points as the user picks. The label
        /// comes either from a preset or from free text when 0 is entered.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RhinoApp.WriteLine("=== TOLERANCE PRESET ===");
            for (int i = 0; i < TolerancePresets.Length; i++)
                RhinoApp.WriteLine($"  [{i+1}] {TolerancePresets[i]}");
            RhinoApp.WriteLine("  [0] Nhập tùy ý");

            var gi = new GetInteger();
            gi.SetCommandPrompt("Chọn dung sai (0=tùy ý)");
            // The range 0 to 12 covers the free-text option at 0 and presets 1 to 12, which map to
            // index n-1.
            gi.SetLowerLimit(0, false); gi.SetUpperLimit(TolerancePresets.Length, false);
            gi.SetDefaultInteger(1);
            gi.Get();
            if (gi.CommandResult() != Result.Success) return gi.CommandResult();

            string tol;
            if (gi.Number() == 0)
            {
                var gs = new GetString();
                gs.SetCommandPrompt("Nhập ký hiệu dung sai");
                gs.Get();
                if (gs.CommandResult() != Result.Success) return gs.CommandResult();
                tol = gs.StringResult();
            }
            else tol = TolerancePresets[gi.Number() - 1];

            // Đặt text tại điểm chọn
            for (; ; )
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt($"Vị trí đặt ký hiệu [{tol}] (Enter kết thúc)");
                gp.AcceptNothing(true);
                gp.Get();
                if (gp.CommandResult() == Result.Cancel || gp.CommandResult() != Result.Success) break;
                // This text keeps the picked point's Z, unlike the other commands here, which
                // flatten it to 0.
                var txt = DimHelper.MakeText(tol, gp.Point(), 3.5, TextJustification.Left | TextJustification.Bottom);
                var attr = new ObjectAttributes { LayerIndex = LayerHelper.Dim(doc) };
                doc.Objects.AddText(txt, attr);
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    // --- FPanel: trải phẳng thành phần tôn ---
    public class CmdFPanel : Command
    {
        public override string EnglishName => "FPanel";
        private static int _counter = 1;
        /// <summary>
        /// Unrolls each selected surface or brep and lays the flat results left to right from one
        /// picked point with a 20-unit gap. Each object's result is labelled PNL-nnn from a static
        /// counter that continues across runs.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn surfaces/breps cần unroll");
            go.GeometryFilter = ObjectType.Surface | ObjectType.Brep;
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm đặt kết quả unroll");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            var placePt = gp.Point();
            double offsetX = 0;

            var outlineAttr = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var annAttr = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            foreach (var objRef in go.Objects())
            {
                var brep = objRef.Brep();
                // Objects that give no brep are skipped without any message and take no label
                // number.
                if (brep == null) continue;

                var unroller = new Unroller(brep);
                unroller.AbsoluteTolerance = doc.ModelAbsoluteTolerance;
                // The unrolled curves are moved with the same transform as the flat breps. The
                // points and labels returned by the unroll are not used.
                var breps = unroller.PerformUnroll(out var curves, out var pts, out var labels);

                if (breps == null || breps.Length == 0)
                {
                    RhinoApp.WriteLine("FPanel: Không thể trải phẳng khối này.");
                    // A failed unroll does not advance the counter or the horizontal offset, so
                    // the next panel takes its slot.
                    continue;
                }

                var bb = BoundingBox.Empty;
                // The combined box of all flat pieces from one object lets them move together and
                // keep their relative layout.
                foreach (var b in breps) bb.Union(b.GetBoundingBox(true));
                // This moves the box's lower-left corner onto the pick plus the running offset.
                // With a pick at (0,0), offset 0 and a box minimum of (-3,4), the translation is
                // (3,-4).
                var xf = Transform.Translation(new Vector3d(placePt.X + offsetX - bb.Min.X, placePt.Y - bb.Min.Y, 0));

                foreach (var b in breps)
                {
                    b.Transform(xf);
                    doc.Objects.AddBrep(b, outlineAttr);
                }
                foreach (var c in curves)
                {
                    c.Transform(xf);
                    var bendAttr = new ObjectAttributes { LayerIndex = LayerHelper.BendLine(doc) };
                    doc.Objects.AddCurve(c, bendAttr);
                }

                // Label
                string label = $"PNL-{_counter:D3}";
                // The label goes at the centre of the placed box, computed from the untransformed
                // box size. A box 50 wide and 30 tall at offset 0 puts it at pick + (25,15).
                var labelPt = new Point3d(placePt.X + offsetX + bb.Diagonal.X/2, placePt.Y + bb.Diagonal.Y/2, 0);
                var txt = DimHelper.MakeText(label, labelPt, 5, TextJustification.Center | TextJustification.Middle);
                doc.Objects.AddText(txt, annAttr);
                RhinoApp.WriteLine($"FPanel: {label} unrolled.");
                _counter++;
                // For example, a panel 50 wide moves the next start to 70.
                offsetX += bb.Diagonal.X + 20;
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
