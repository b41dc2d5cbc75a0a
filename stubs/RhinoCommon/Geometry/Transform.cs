// Plain stand-in for the Rhino host API: the 4x4 transformation matrix.
namespace Rhino.Geometry
{
    public struct Transform
    {
        // Row-major 4x4 matrix; points are column vectors (x' = M * x).
        double[] _m;

        /// <summary>
        /// A default Transform, or one whose array was never set, acts as the identity in this stub
        /// because the array is filled lazily; in RhinoCommon a default-constructed Transform is
        /// the zero matrix, and Transform.Identity must be used to get the identity.
        /// </summary>
        double[] M => _m ?? (_m = IdentityArray());

        static double[] IdentityArray() => new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        internal double this[int row, int col] => M[row * 4 + col];

        public static Transform Identity => new Transform { _m = IdentityArray() };

        public static Transform Translation(Vector3d motion)
        {
            var t = Identity;
            t._m[3] = motion.X; t._m[7] = motion.Y; t._m[11] = motion.Z;
            return t;
        }

        /// <summary>Rotation by an angle (radians) about an axis through a centre point.</summary>
        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
        {
            var a = rotationAxis.Unit();
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), k = 1 - c;
            var r = new double[]
            {
                c + a.X * a.X * k,       a.X * a.Y * k - a.Z * s, a.X * a.Z * k + a.Y * s, 0,
                a.Y * a.X * k + a.Z * s, c + a.Y * a.Y * k,       a.Y * a.Z * k - a.X * s, 0,
                a.Z * a.X * k - a.Y * s, a.Z * a.Y * k + a.X * s, c + a.Z * a.Z * k,       0,
                0, 0, 0, 1,
            };
            return AboutPoint(new Transform { _m = r }, rotationCenter);
        }

        /// <summary>The rotation that turns one direction into another about a centre point.</summary>
        public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d rotationCenter)
        {
            var a = startDirection.Unit();
            var b = endDirection.Unit();
            var axis = Vector3d.Cross(a, b);
            double angle = Math.Atan2(axis.Length, a * b);
            if (axis.Length <= 1e-12)
            {
                if (a * b > 0) return Identity;
                axis = a.Perpendicular();
            }
            return Rotation(angle, axis, rotationCenter);
        }

        /// <summary>Uniform scale about an anchor point.</summary>
        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            var t = Identity;
            t._m[0] = t._m[5] = t._m[10] = scaleFactor;
            return AboutPoint(t, anchor);
        }

        /// <summary>Reflection in the plane through a point with the given normal.</summary>
        public static Transform Mirror(Point3d pointOnMirrorPlane, Vector3d normalToMirrorPlane)
        {
            var n = normalToMirrorPlane.Unit();
            var r = new double[]
            {
                1 - 2 * n.X * n.X, -2 * n.X * n.Y,    -2 * n.X * n.Z,    0,
                -2 * n.Y * n.X,    1 - 2 * n.Y * n.Y, -2 * n.Y * n.Z,    0,
                -2 * n.Z * n.X,    -2 * n.Z * n.Y,    1 - 2 * n.Z * n.Z, 0,
                0, 0, 0, 1,
            };
            return AboutPoint(new Transform { _m = r }, pointOnMirrorPlane);
        }

        public static Transform Mirror(Plane mirrorPlane) => Mirror(mirrorPlane.Origin, mirrorPlane.ZAxis);

        /// <summary>World coordinates to the plane's own coordinates.</summary>
        internal static Transform WorldToPlane(Plane p)
        {
            Vector3d x = p.XAxis, y = p.YAxis, z = p.ZAxis, o = p.Origin - Point3d.Origin;
            return new Transform { _m = new[] { x.X, x.Y, x.Z, -(x * o), y.X, y.Y, y.Z, -(y * o), z.X, z.Y, z.Z, -(z * o), 0, 0, 0, 1 } };
        }

        static Transform AboutPoint(Transform linear, Point3d p) =>
            Translation(p - Point3d.Origin) * linear * Translation(Point3d.Origin - p);

        public static Transform operator *(Transform a, Transform b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i * 4 + j] = s;
                }
            return new Transform { _m = r };
        }

        internal Point3d Apply(Point3d p)
        {
            var m = M;
            double w = m[12] * p.X + m[13] * p.Y + m[14] * p.Z + m[15];
            if (w == 0) w = 1;
            return new Point3d(
                (m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3]) / w,
                (m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7]) / w,
                (m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]) / w);
        }

        internal Vector3d Apply(Vector3d v)
        {
            var m = M;
            return new Vector3d(
                m[0] * v.X + m[1] * v.Y + m[2] * v.Z,
                m[4] * v.X + m[5] * v.Y + m[6] * v.Z,
                m[8] * v.X + m[9] * v.Y + m[10] * v.Z);
        }

        /// <summary>Determinant of the linear part: negative for a reflection.</summary>
        internal double Determinant
        {
            get
            {
                var m = M;
                return m[0] * (m[5] * m[10] - m[6] * m[9]) - m[1] * (m[4] * m[10] - m[6] * m[8]) + m[2] * (m[4] * m[9] - m[5] * m[8]);
            }
        }

        /// <summary>The factor by which the transform scales lengths (exact for similarity transforms).</summary>
        internal double LengthScale => Math.Pow(Math.Abs(Determinant), 1.0 / 3.0);
    }
}
