/*
 * Pure geometry builders for drafting aids: the bounding box of selected objects, a crosshair, a
 * slot outline, a rectangular revision cloud, a regular polygon and a long construction line. Each
 * returns new geometry without touching the document. The slot is the one exception, reading the
 * active document's tolerance for its join. Most shapes stay at the given point's Z, but the cloud
 * is always built at Z=0.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace RhinoTool.Core.Helpers
{
    public static class GeometryHelper
    {
        // --- 전체 선택 객체의 BBox 계산 ---
        public static BoundingBox GetBBox(IEnumerable<ObjRef> objRefs)
        {
            // Starting from BoundingBox.Empty means an empty input, or one where every geometry is
            // null, returns a box whose IsValid is false.
            BoundingBox bbox = BoundingBox.Empty;
            foreach (var obj in objRefs)
            {
                var geo = obj.Geometry();
                if (geo == null) continue;
                // GetBoundingBox(true) requests the accurate, tight box rather than the faster
                // estimate.
                bbox.Union(geo.GetBoundingBox(true));
            }
            return bbox;
        }

        // --- 크로스헤어 생성 (수평선 + 수직선) ---
        public static (Line h, Line v) MakeCrosshair(Point3d pt, double size)
        {
            // Each line is 2*size long and centered on pt. Example: pt (10,5) with size 2 gives a
            // horizontal line from (8,5) to (12,5) and a vertical one from (10,3) to (10,7).
            var h = new Line(
                new Point3d(pt.X - size, pt.Y, pt.Z),
                new Point3d(pt.X + size, pt.Y, pt.Z));
            var v = new Line(
                new Point3d(pt.X, pt.Y - size, pt.Z),
                new Point3d(pt.X, pt.Y + size, pt.Z));
            return (h, v);
        }

        // --- Slot (Oblong) 곡선 생성 ---
        public static Curve MakeSlot(Point3d center, double width, double length)
        {
            // r is the end-cap radius and halfD is the distance from center to each cap center.
            // Example: width 10, length 30 gives r=5 and halfD=10, so the outline spans 30 end to
            // end. When length is below width, halfD clamps to 0 and the straight edges shrink to
            // points, leaving a circle of diameter width.
            double r = width / 2.0;
            double halfD = (length / 2.0) - r;
            if (halfD < 0) halfD = 0;

            var leftCenter  = new Point3d(center.X - halfD, center.Y, center.Z);
            var rightCenter = new Point3d(center.X + halfD, center.Y, center.Z);

            // 상하 직선
            var topLine    = new Line(
                new Point3d(leftCenter.X,  center.Y + r, center.Z),
                new Point3d(rightCenter.X, center.Y + r, center.Z));
            // The bottom edge runs right to left. JoinCurves chains the four pieces by matching
            // endpoints within tolerance.
            var bottomLine = new Line(
                new Point3d(rightCenter.X, center.Y - r, center.Z),
                new Point3d(leftCenter.X,  center.Y - r, center.Z));

            // 닫힌 곡선으로 조립
            var curves = new List<Curve>();
            curves.Add(topLine.ToNurbsCurve());
            // The right cap spans angles -π/2 to π/2, the half circle on the +X side. The left cap
            // spans π/2 to 3π/2, the half on the -X side.
            curves.Add(new Arc(new Circle(rightCenter, r), new Interval(-Math.PI/2, Math.PI/2)).ToNurbsCurve());
            curves.Add(bottomLine.ToNurbsCurve());
            curves.Add(new Arc(new Circle(leftCenter, r), new Interval(Math.PI/2, 3*Math.PI/2)).ToNurbsCurve());

            // With no active document the join tolerance falls back to 0.001. An empty join result
            // returns null. If the pieces form more than one curve, only the first is returned.
            var joined = Curve.JoinCurves(curves, Rhino.RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.001);
            return (joined != null && joined.Length > 0) ? joined[0] : null;
        }

        // --- Rectangular Revision Cloud (직각 골목 구름) 생성기 ---
        public static Curve MakeRevisionCloud(BoundingBox bbox, double arcRadius = 8.0)
        {
            // The box is padded by 5 units on every side, and its Z is dropped so all samples sit
            // at Z=0.
            double x0 = bbox.Min.X - 5, y0 = bbox.Min.Y - 5;
            double x1 = bbox.Max.X + 5, y1 = bbox.Max.Y + 5;

            var pts = new List<Point3d>();
            // Samples are spaced 1.8×arcRadius apart, so the default 8 gives 14.4. Each side
            // starts at its own corner and stops before the next one, so every corner is added
            // exactly once; the last gap on a side can be shorter than step.
            double step = arcRadius * 1.8;

            // 하단
            for (double x = x0; x < x1; x += step) pts.Add(new Point3d(x, y0, 0));
            // 우변 위로
            for (double y = y0; y < y1; y += step) pts.Add(new Point3d(x1, y, 0));
            // 상단 오른쪽에서 왼쪽으로
            for (double x = x1; x > x0; x -= step) pts.Add(new Point3d(x, y1, 0));
            // 좌변 아래로
            for (double y = y1; y > y0; y -= step) pts.Add(new Point3d(x0, y, 0));
            // Repeating the first sample makes the interpolated curve end where it began.
            pts.Add(pts[0]);

            // Degree-3 interpolation passes a smooth curve through every sample.
            return Curve.CreateInterpolatedCurve(pts, 3);
        }

        // --- 정다각형 Polyline 생성 ---
        public static Polyline MakePolygon(Point3d center, int sides, double radius, double rotDeg = 0)
        {
            var pts = new List<Point3d>();
            double rotRad = rotDeg * Math.PI / 180.0;
            // The loop runs sides+1 times so the last vertex lands 2π after the first and closes
            // the polyline. sides must be positive for the angle division to give finite values.
            for (int i = 0; i <= sides; i++)
            {
                // Example: sides 4 with rotDeg 45 puts vertices at 45°, 135°, 225° and 315°,
                // giving a square with axis-aligned edges.
                double angle = 2 * Math.PI * i / sides + rotRad;
                pts.Add(new Point3d(
                    center.X + radius * Math.Cos(angle),
                    center.Y + radius * Math.Sin(angle),
                    center.Z));
            }
            return new Polyline(pts);
        }

        // --- 무한 Construction Line 생성 ---
        public static Line MakeInfiniteLine(Point3d pt, double angleDeg, double halfLen = 1e6)
        {
            // With the default halfLen of 1e6 the segment is 2e6 long and centered on pt. The
            // direction is measured counterclockwise from +X in the XY plane.
            double a = angleDeg * Math.PI / 180.0;
            var dir = new Vector3d(Math.Cos(a), Math.Sin(a), 0);
            return new Line(pt - dir * halfLen, pt + dir * halfLen);
        }
    }
}
