/*
 * Tests that turn Rhino curves into path matrices, through a hosted Curve2Robot component and by
 * calling CommonTools.Curves_2_Mat directly. The component tests feed the inputs as branches, call
 * Solve, then read the status output and query RoboDK on the component's own port. In the RoboDK
 * paths each column is one point, with rows 0 to 2 the position and rows 3 to 5 the normal. In the
 * direct tests each row of the plain array is one point.
 */
using System.Collections.Generic;
using System.Linq;

using RhinoRoboDKgh;
using Rhino.Geometry;
using RoboDk.API;
using RoboDk.API.Model;
using ToolsRoboDK;
using Xunit;

using Mat = System.Double[,];

public class CurvesTests
{
    /// <summary>
    /// A 400 by 400 plane centred at height z, so every test point from 0 to 100 lies over it; its
    /// normal is what the paths are expected to carry.
    /// </summary>
    static Surface PlaneAt(double z, Vector3d normal) => new PlaneSurface(new Plane(new Point3d(0, 0, z), normal), new Interval(-200, 200), new Interval(-200, 200));

    [Fact]
    public void CurvesOnASurfaceBecomePathsWithItsNormals()
    {
        Curve2RobotComponent component = Host.Component<Curve2RobotComponent>(out int port);
        // The three points fix the circle. Symmetry about x = 50 and equal distances give the
        // centre (50, -17.5) and radius 62.5.
        Arc arc = new Arc(new Point3d(0, 20, 0), new Point3d(50, 45, 0), new Point3d(100, 20, 0));
        // Both curves go in one branch, and the test expects a single object holding two paths.
        Host.Feed(component, 0, new LineCurve(new Point3d(0, 0, 0), new Point3d(100, 0, 0)), new ArcCurve(arc));
        Host.Feed(component, 1, PlaneAt(0, Vector3d.ZAxis));
        component.Solve();

        Assert.Equal(100.0, Host.Output(component, 0));
        Item part = Assert.Single(Host.Station(port, ItemType.Object));
        // The straight line is expected to keep only its two end points.
        Assert.Equal(2, part.Curves[0].Cols);
        RoboDk.API.Mat arc_path = part.Curves[1];
        // The arc, unlike the line, is expected to be sampled into many points.
        Assert.True(arc_path.Cols > 10);
        for (int i = 0; i < arc_path.Cols; i++)
        {
            Point3d point = new Point3d(arc_path[0, i], arc_path[1, i], arc_path[2, i]);
            Assert.Equal(arc.Radius, point.DistanceTo(arc.Center), 6);
            Assert.Equal(new double[] { 0, 0, 1 }, new[] { arc_path[3, i], arc_path[4, i], arc_path[5, i] });
            // The midpoint of each chord may fall inside the circle by at most 0.25. At radius
            // 62.5 that limits a chord to about 2·√(2·62.5·0.25) ≈ 11.2.
            if (i > 0)
                Assert.InRange(arc.Radius - new Point3d((point.X + arc_path[0, i - 1]) / 2, (point.Y + arc_path[1, i - 1]) / 2, 0).DistanceTo(arc.Center), 0, 0.25);
        }
    }

    [Fact]
    public void CurvesFollowTheRules()
    {
        Options opts = new Options(CompType.FROM_CURVE) { InvertNormals = true, CurveZigZag = true };
        List<Curve> curves = new List<Curve> { new LineCurve(new Point3d(0, 0, 1), new Point3d(10, 0, 1)), new LineCurve(new Point3d(0, 0, 8), new Point3d(10, 0, 8)) };
        List<Mat> mats = new List<Mat>();
        // The expected normals are each curve's nearer plane normal, flipped by InvertNormals. The
        // z = 1 line gets -Z from the +Z plane, and the z = 8 line gets +Z from the -Z plane at z
        // = 10.
        CommonTools.Curves_2_Mat(opts, curves, new List<Surface> { PlaneAt(0, Vector3d.ZAxis), PlaneAt(10, -Vector3d.ZAxis) }, new List<Mesh>(), mats);

        Assert.Equal(new double[,] { { 0, 0, 1, 0, 0, -1 }, { 10, 0, 1, 0, 0, -1 } }, mats[0]);
        // CurveZigZag reverses the second curve, so it runs from x = 10 to 0.
        Assert.Equal(new double[,] { { 10, 0, 8, 0, 0, 1 }, { 0, 0, 8, 0, 0, 1 } }, mats[1]);

        mats.Clear();
        // With no surfaces and no meshes there are no normals, so each row is only x, y, z.
        CommonTools.Curves_2_Mat(opts, curves.Take(1).ToList(), new List<Surface>(), new List<Mesh>(), mats);
        Assert.Equal(new double[,] { { 0, 0, 1 }, { 10, 0, 1 } }, mats[0]);
    }

    [Fact]
    public void CurvesWithoutPointsAreAnError()
    {
        Curve2RobotComponent component = Host.Component<Curve2RobotComponent>(out int port);
        // A zero-length line is expected to yield no usable curve.
        Host.Feed(component, 0, new LineCurve(Point3d.Origin, Point3d.Origin));
        component.Solve();

        Assert.Equal("No curves provided", Host.Errors(component));
        // The failed solve must leave the station empty.
        Assert.Empty(Host.Station(port, ItemType.Any));
    }
}
