// Stand-in for the RhinoCommon geometry members that Rhino3dm lacks, with RhinoCommon's signatures,
// computed on Rhino3dm's own curves and surfaces: not Rhino.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class CurveExtensions
    {
        /// <summary>A polyline through the curve's ends whose segments stay within tolerance of the curve
        /// and turn by at most angleTolerance (radians) from one to the next; where not 0, segments are
        /// kept longer than minimumLength and shorter than maximumLength.</summary>
        public static PolylineCurve ToPolyline(this Curve curve, double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            List<Point3d> points = new List<Point3d> { curve.PointAtStart };
            for (int span = 0; span < curve.SpanCount; span++)
                Subdivide(curve, curve.SpanDomain(span).T0, curve.SpanDomain(span).T1, tolerance, angleTolerance, minimumLength, maximumLength, 0, points);
            return new PolylineCurve(points);
        }

        static void Subdivide(Curve curve, double t0, double t1, double tolerance, double angleTolerance, double minimumLength, double maximumLength, int depth, List<Point3d> points)
        {
            Line chord = new Line(curve.PointAt(t0), curve.PointAt(t1));
            Vector3d tangent0 = curve.DerivativeAt(t0, 1, CurveEvaluationSide.Above)[1];
            Vector3d tangent1 = curve.DerivativeAt(t1, 1, CurveEvaluationSide.Below)[1];
            bool fine = depth >= 16 || minimumLength > 0 && chord.Length < 2 * minimumLength
                || (maximumLength <= 0 || chord.Length <= maximumLength)
                    && new[] { 0.25, 0.5, 0.75 }.All(f => chord.DistanceTo(curve.PointAt(t0 + f * (t1 - t0)), true) <= tolerance)
                    && (tangent0.IsTiny() || tangent1.IsTiny() || Vector3d.VectorAngle(tangent0, tangent1) <= angleTolerance);
            if (fine)
            {
                points.Add(chord.To);
                return;
            }
            double middle = (t0 + t1) / 2;
            Subdivide(curve, t0, middle, tolerance, angleTolerance, minimumLength, maximumLength, depth + 1, points);
            Subdivide(curve, middle, t1, tolerance, angleTolerance, minimumLength, maximumLength, depth + 1, points);
        }
    }

    public static class SurfaceExtensions
    {
        /// <summary>The parameters of the surface point nearest to testPoint: the nearest of a 16 x 16 grid
        /// over the domain, refined by Newton steps on the squared distance while they come nearer, kept inside the domain.</summary>
        public static bool ClosestPoint(this Surface surface, Point3d testPoint, out double u, out double v)
        {
            Interval domainU = surface.Domain(0), domainV = surface.Domain(1);
            var grid = from i in Enumerable.Range(0, 17)
                       from j in Enumerable.Range(0, 17)
                       select new { u = domainU.ParameterAt(i / 16.0), v = domainV.ParameterAt(j / 16.0) };
            var best = grid.OrderBy(uv => surface.PointAt(uv.u, uv.v).DistanceTo(testPoint)).First();
            u = best.u;
            v = best.v;
            for (int step = 0; step < 8; step++)
            {
                if (!surface.Evaluate(u, v, 2, out Point3d point, out Vector3d[] d))
                    return false;
                Vector3d r = point - testPoint;
                double gu = d[0] * r, gv = d[1] * r;
                double huu = d[0] * d[0] + d[2] * r, huv = d[0] * d[1] + d[3] * r, hvv = d[1] * d[1] + d[4] * r;
                double det = huu * hvv - huv * huv;
                if (System.Math.Abs(det) < 1e-14)
                    break;
                double nextU = RhinoMath.Clamp(u - (hvv * gu - huv * gv) / det, domainU.Min, domainU.Max);
                double nextV = RhinoMath.Clamp(v - (huu * gv - huv * gu) / det, domainV.Min, domainV.Max);
                if (surface.PointAt(nextU, nextV).DistanceTo(testPoint) >= point.DistanceTo(testPoint))
                    break;
                u = nextU;
                v = nextV;
            }
            return true;
        }
    }
}
