/*
 * Turns lists of Rhino points, with optional normals, into path matrices and sends them to RoboDK.
 * The first test goes through a hosted Points2Robot component and checks the object in the
 * station. The other tests call CommonTools.Points_2_Mat and Mat_2_RoboDK directly. They check
 * scaling, normal handling and empty branches, the replacement of an object sent again, and that
 * failures leave the station empty.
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

public class PointsTests
{
    /// <summary>
    /// Returns count points (i, y, 1) for i from 0 to count - 1.
    /// </summary>
    static List<Point3d> Line(double y, int count) => Enumerable.Range(0, count).Select(i => new Point3d(i, y, 1)).ToList();

    [Fact]
    public void PointsWithNormalsBecomeOneObjectOfTwoPaths()
    {
        Points2RobotComponent component = Host.Component<Points2RobotComponent>(out int port, o => o.Scale = 10);
        // Each branch becomes its own path, and each normals branch pairs with the points branch
        // in the same position.
        Host.Feed(component, 0, Line(0, 3).Cast<object>().ToArray());
        Host.Feed(component, 0, Line(5, 4).Cast<object>().ToArray());
        Host.Feed(component, 1, Enumerable.Repeat<object>(new Vector3d(0, 0, 1), 3).ToArray());
        Host.Feed(component, 1, Enumerable.Repeat<object>(new Vector3d(0, 1, 0), 4).ToArray());
        component.Solve();

        Assert.Equal(100.0, Host.Output(component, 0));
        Item part = Assert.Single(Host.Station(port, ItemType.Object));
        // Without a NameObject set, the object is expected to be called RhinoPart.
        Assert.Equal("RhinoPart", part.Name());
        Assert.Equal(new[] { 3, 4 }, part.Curves.Select(path => path.Cols));
        // The fourth point of the second branch, (3, 5, 1), is scaled by 10 to (30, 50, 10). Its
        // normal (0, 1, 0) is not scaled.
        Assert.Equal(new double[] { 30, 50, 10, 0, 1, 0 }, Enumerable.Range(0, 6).Select(row => part.Curves[1][row, 3]));
        Assert.Equal(new double[] { 0, 0, 10, 0, 0, 1 }, Enumerable.Range(0, 6).Select(row => part.Curves[0][row, 0]));
    }

    [Fact]
    public void PointsScaleAndNormalsFollowTheRules()
    {
        Options opts = new Options(CompType.FROM_POINTS) { Scale = 2, InvertNormals = true };
        List<Mat> mats = new List<Mat>();
        // The middle branch is empty and is expected to be skipped, leaving two matrices. The
        // third branch has two points but only one normal.
        CommonTools.Points_2_Mat(opts, new List<List<Point3d>> { Line(1, 2), new List<Point3d>(), Line(2, 2) },
            new List<List<Vector3d>> { new List<Vector3d> { new Vector3d(0, 0, 2), new Vector3d(3, 0, 0) }, new List<Vector3d>(), new List<Vector3d> { Vector3d.ZAxis } }, mats);

        Assert.Equal(2, mats.Count);
        // Points (0,1,1) and (1,1,1) are doubled to (0,2,2) and (2,2,2). The normal (0,0,2)
        // becomes unit length and is flipped to (0,0,-1), and (3,0,0) becomes (-1,0,0).
        Assert.Equal(new double[,] { { 0, 2, 2, 0, 0, -1 }, { 2, 2, 2, -1, 0, 0 } }, mats[0]);
        // Because the counts differ, this path keeps no normals and has only three columns.
        Assert.Equal(new double[,] { { 0, 4, 2 }, { 2, 4, 2 } }, mats[1]);
    }

    [Fact]
    public void SendingAgainReplacesTheObjectAndCreatePointsMakesPoints()
    {
        Mat mat = new double[,] { { 0, 0, 0 }, { 1, 0, 0 } };
        double status = -1;
        string message = "";
        // Both sends use port 31000, so the second one meets the object made by the first.
        CommonTools.Mat_2_RoboDK(new Options(CompType.FROM_POINTS) { RDK_RhinoDefaults = false, RDK_COM = 31000 }, new List<Mat> { mat, mat }, ref status, ref message);
        CommonTools.Mat_2_RoboDK(new Options(CompType.FROM_POINTS) { RDK_RhinoDefaults = false, RDK_COM = 31000, CreatePoints = true }, new List<Mat> { mat }, ref status, ref message);

        Item part = Assert.Single(Host.Station(31000, ItemType.Object));
        // The second send is expected to replace the object rather than add a new one, so the two
        // curves are gone.
        Assert.Empty(part.Curves);
        // With CreatePoints the single matrix becomes one point set of two columns.
        Assert.Equal(2, Assert.Single(part.Points).Cols);
    }

    [Fact]
    public void FailuresCreateNothing()
    {
        Options opts = new Options(CompType.FROM_POINTS) { RDK_RhinoDefaults = false, RDK_COM = 31001, NameRobot = "UR99" };
        double status = -1;
        string message = "";
        // A negative return signals failure, and the message names the robot that was asked for.
        Assert.True(CommonTools.Mat_2_RoboDK(opts, new List<Mat> { new double[,] { { 0, 0, 0 } } }, ref status, ref message) < 0);
        Assert.Contains("UR99", message);
        Assert.Empty(Host.Station(31001, ItemType.Any));

        // A new port keeps this check apart from the station left by the first failure.
        opts.RDK_COM = 31002;
        // A matrix with zero rows has no points to send.
        Assert.True(CommonTools.Mat_2_RoboDK(opts, new List<Mat> { new double[0, 3] }, ref status, ref message) < 0);
        Assert.Equal("No points to send to RoboDK", message);
        Assert.Empty(Host.Station(31002, ItemType.Any));
    }
}
