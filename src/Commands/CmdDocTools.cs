using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoTool.Commands;

// ─── DOCUMENT CLEANER ────────────────────────────────────────────
public class CmdCleanDoc : Command
{
    public override string EnglishName => "CleanDoc";

    /// <summary>
    /// Xóa những gì làm hỏng bản vẽ: object không hợp lệ, curve dài 0 và text rỗng, rồi báo số lượng.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        double tol = doc.ModelAbsoluteTolerance;
        int invalid = 0, zeroCurves = 0, emptyText = 0;

        foreach (var obj in doc.Objects.ToList())
        {
            if (!obj.IsValid) { if (doc.Objects.Delete(obj, quiet: true)) invalid++; }
            else if (obj.Geometry is Curve crv && crv.GetLength() <= tol) { if (doc.Objects.Delete(obj, quiet: true)) zeroCurves++; }
            else if (obj.Geometry is TextEntity te && string.IsNullOrWhiteSpace(te.PlainText)) { if (doc.Objects.Delete(obj, quiet: true)) emptyText++; }
            else if (obj.Geometry is TextDot dot && string.IsNullOrWhiteSpace(dot.Text)) { if (doc.Objects.Delete(obj, quiet: true)) emptyText++; }
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"CleanDoc: Xóa {invalid} object lỗi, {zeroCurves} curve dài 0, {emptyText} text rỗng.");
        return Result.Success;
    }
}

// ─── CURVE FIXER ─────────────────────────────────────────────────
public class CmdFixCurve : Command
{
    public override string EnglishName => "FixCurve";

    /// <summary>
    /// Sửa các curve đã chọn: đóng curve có hai đầu cách nhau trong dung sai và bỏ các đoạn dài 0.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetObject();
        go.SetCommandPrompt("Chọn curves cần sửa");
        go.GeometryFilter = ObjectType.Curve;
        go.EnablePreSelect(true, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Result.Success) return go.CommandResult();

        double tol = doc.ModelAbsoluteTolerance;
        int closed = 0, cleaned = 0;

        foreach (var objRef in go.Objects())
        {
            var crv = objRef.Curve()?.DuplicateCurve();
            if (crv == null) continue;
            bool changed = false;

            if (crv.TryGetPolyline(out Polyline pl))
            {
                int before = pl.Count;
                pl.DeleteShortSegments(tol);
                if (pl.Count < before && pl.Count >= 2) { crv = new PolylineCurve(pl); cleaned++; changed = true; }
            }

            if (!crv.IsClosed && crv.PointAtStart.DistanceTo(crv.PointAtEnd) <= tol && crv.MakeClosed(tol))
            {
                closed++;
                changed = true;
            }

            if (changed) doc.Objects.Replace(objRef.ObjectId, crv);
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"FixCurve: Đóng {closed} curves, bỏ đoạn dài 0 ở {cleaned} curves.");
        return Result.Success;
    }
}

// ─── DUPLICATE SELECTOR ──────────────────────────────────────────
public class CmdSelDup : Command
{
    public override string EnglishName => "SelDup";

    /// <summary>
    /// Chọn các object lặp lại hình học của một object trước đó (cùng loại, cùng bounding box và
    /// trong dung sai: curve cùng các điểm theo một trong hai chiều, Brep cùng diện tích và các đỉnh;
    /// text phải cùng nội dung).
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        double tol = doc.ModelAbsoluteTolerance;
        var seen = new List<RhinoObject>();
        int count = 0;

        doc.Objects.UnselectAll();
        foreach (var obj in doc.Objects)
        {
            if (seen.Any(s => SameGeometry(s, obj, tol)))
            {
                doc.Objects.Select(obj.Id, true);
                count++;
            }
            else seen.Add(obj);
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"SelDup: Chọn {count} objects trùng lặp.");
        return Result.Success;
    }

    private static bool SameGeometry(RhinoObject a, RhinoObject b, double tol)
    {
        if (a.ObjectType != b.ObjectType) return false;
        var ba = a.Geometry.GetBoundingBox(true);
        var bb = b.Geometry.GetBoundingBox(true);
        if (ba.Min.DistanceTo(bb.Min) > tol || ba.Max.DistanceTo(bb.Max) > tol) return false;
        if (a.Geometry is Curve ca && b.Geometry is Curve cb)
            return Math.Abs(ca.GetLength() - cb.GetLength()) <= tol && (SamePoints(ca, cb, false, tol) || SamePoints(ca, cb, true, tol));
        if (a.Geometry is AnnotationBase ta && b.Geometry is AnnotationBase tb) return ta.PlainText == tb.PlainText;
        if (a.Geometry is TextDot da && b.Geometry is TextDot db) return da.Text == db.Text;
        if (AsBrep(a.Geometry) is Brep ra && AsBrep(b.Geometry) is Brep rb)
            // Mọi điểm lệch trong dung sai thì diện tích lệch tối đa khoảng dung sai × tổng chiều dài cạnh.
            return Math.Abs(Area(ra) - Area(rb)) <= tol * ra.Edges.Sum(e => e.EdgeCurve.GetLength()) && ra.Vertices.Count == rb.Vertices.Count
                && ra.Vertices.All(v => rb.Vertices.Any(w => v.Location.DistanceTo(w.Location) <= tol));
        return true;
    }

    /// <summary>9 điểm chia đều theo chiều dài trùng nhau trong dung sai (reversed: curve b đi ngược chiều).</summary>
    private static bool SamePoints(Curve ca, Curve cb, bool reversed, double tol) =>
        Enumerable.Range(0, 9).All(i => At(ca, i / 8.0).DistanceTo(At(cb, reversed ? 1 - i / 8.0 : i / 8.0)) <= tol);

    private static Point3d At(Curve c, double f) { c.LengthParameter(f * c.GetLength(), out double t); return c.PointAt(t); }

    private static Brep AsBrep(GeometryBase g) => g as Brep ?? (g as Extrusion)?.ToBrep() ?? (g as Surface)?.ToBrep();

    private static double Area(Brep b) => AreaMassProperties.Compute(b)?.Area ?? 0;
}
