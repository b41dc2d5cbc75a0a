/*
 * Two panel-layout commands. CmdPanelGrid splits a picked rectangle into modules of a given width
 * and height, draws each module as a closed polyline on a PANEL_GRID layer and labels it by column
 * and row. CmdPanelLabel collects a panel name, material, thickness and quantity once, then places
 * the same three-line label at as many picked points as the user wants. Both commands put their
 * text on the annotation layer.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
using RhinoTool.Core.Helpers;
using System.Drawing;

namespace RhinoTool.Commands;

public class CmdPanelGrid : Command
{
    public override string EnglishName => "PanelGrid";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gp1 = new GetPoint();
        gp1.SetCommandPrompt("Góc trái dưới của vùng panel");
        gp1.Get();
        if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();

        var gp2 = new GetPoint();
        gp2.SetCommandPrompt("Góc phải trên của vùng panel");
        gp2.DrawLineFromPoint(gp1.Point(), true);
        gp2.Get();
        if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

        var gw = new GetNumber(); gw.SetCommandPrompt("Chiều rộng module panel (mm)"); gw.SetDefaultNumber(600); gw.SetLowerLimit(0, true); gw.Get();
        if (gw.CommandResult() != Result.Success) return gw.CommandResult();
        var gh = new GetNumber(); gh.SetCommandPrompt("Chiều cao module panel (mm)"); gh.SetDefaultNumber(600); gh.SetLowerLimit(0, true); gh.Get();
        if (gh.CommandResult() != Result.Success) return gh.CommandResult();

        // Min and max normalise the two picks, so any pair of opposite corners gives the same
        // grid.
        double x0 = System.Math.Min(gp1.Point().X, gp2.Point().X);
        double y0 = System.Math.Min(gp1.Point().Y, gp2.Point().Y);
        double x1 = System.Math.Max(gp1.Point().X, gp2.Point().X);
        double y1 = System.Math.Max(gp1.Point().Y, gp2.Point().Y);
        double pw = gw.Number(), ph = gh.Number();

        var attr = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "PANEL_GRID", Color.FromArgb(0, 180, 100)) };
        var attrAnn = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

        int colIdx = 0, total = 0;
        // Stepping by pw from x0; the prompts take only a positive module width and height.
        // Floating-point drift in x can add a sliver column.
        for (double x = x0; x < x1; x += pw, colIdx++)
        {
            // rowIdx restarts for each column, so labels count rows up from the bottom edge.
            int rowIdx = 0;
            for (double y = y0; y < y1; y += ph, rowIdx++)
            {
                // Clamping to the far edge makes the last column and row partial: a 1500 mm width
                // with 600 mm modules gives the columns 0–600, 600–1200 and 1200–1500.
                double x2 = System.Math.Min(x + pw, x1);
                double y2 = System.Math.Min(y + ph, y1);
                var rect = new Rectangle3d(Plane.WorldXY, new Point3d(x, y, 0), new Point3d(x2, y2, 0));
                doc.Objects.AddCurve(rect.ToPolyline().ToPolylineCurve(), attr);
                // Label
                var lbl = DimHelper.MakeText($"C{colIdx+1:D2}-R{rowIdx+1:D2}", new Point3d((x+x2)/2,(y+y2)/2,0), 5,
                    Rhino.Geometry.TextJustification.MiddleCenter);
                doc.Objects.AddText(lbl, attrAnn);
                total++;
            }
        }
        doc.Views.Redraw();
        // colIdx is incremented once per column pass, so after the loop it equals the column
        // count. If both picks share an X, neither loop runs and 0 panels are reported.
        RhinoApp.WriteLine($"PanelGrid: {total} panels ({colIdx} cols)");
        return Result.Success;
    }
}

public class CmdPanelLabel : Command
{
    public override string EnglishName => "PanelLabel";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gs = new GetString();
        gs.SetCommandPrompt("Tên panel (VD: WP-A01)");
        gs.Get();
        if (gs.CommandResult() != Result.Success) return gs.CommandResult();

        var gm = new GetString();
        gm.SetCommandPrompt("Vật liệu (VD: SUS304)");
        gm.SetDefaultString("SUS304");
        gm.Get();
        // Only the name prompt aborts the command; material, thickness and quantity fall back to
        // their defaults when their prompts do not succeed.
        string mat = gm.CommandResult() == Result.Success ? gm.StringResult() : "SUS304";

        var gt = new GetNumber();
        gt.SetCommandPrompt("Chiều dày (t, mm)");
        gt.SetDefaultNumber(1.5);
        gt.Get();
        double t = gt.CommandResult() == Result.Success ? gt.Number() : 1.5;

        var gq = new GetInteger();
        gq.SetCommandPrompt("Số lượng (Qty)");
        gq.SetDefaultInteger(1);
        gq.Get();
        int qty = gq.CommandResult() == Result.Success ? gq.Number() : 1;

        // The label is built once, so every placement in the loop below gets identical text.
        string label = $"{gs.StringResult()}\n{mat} t={t:F1}\nQty: {qty}";

        while (true)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Đặt nhãn panel (Enter kết thúc)");
            gp.AcceptNothing(true);
            gp.Get();
            // Enter returns Nothing and cancel returns Cancel; either one ends placement, and
            // labels already added stay in the document.
            if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

            var txt = DimHelper.MakeText(label, gp.Point(), 3.5,
                Rhino.Geometry.TextJustification.MiddleCenter);
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };
            doc.Objects.AddText(txt, attr);
        }
        doc.Views.Redraw();
        return Result.Success;
    }
}
