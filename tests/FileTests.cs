/*
 * Writes G-code and APT text to temporary files and feeds each path into a File2Robot component
 * whose program name is "Finish". The tests then check the machining project and program that
 * appear in RoboDK on that component's port. Files with no motion and paths that do not exist must
 * produce error messages, and the missing file must produce nothing in the station.
 */
using System.IO;

using RhinoRoboDKgh;
using RoboDk.API;
using RoboDk.API.Model;
using Xunit;

public class FileTests
{
    /// <summary>
    /// Each call overwrites any earlier file of the same name in the temp folder.
    /// </summary>
    static string Write(string name, string text)
    {
        string path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllText(path, text);
        return path;
    }

    static File2RobotComponent Solve(string path, out int port)
    {
        File2RobotComponent component = Host.Component<File2RobotComponent>(out port, o => o.NameProgram = "Finish");
        Host.Feed(component, 0, path);
        component.Solve();
        return component;
    }

    [Fact]
    public void GcodeFileBecomesAProjectAndProgram()
    {
        // The expected four targets match the four motion lines: G0, G1 Z0, X10 and G2. The setup
        // line, the comment and M30 add none.
        File2RobotComponent component = Solve(Write("job.nc", "G21 G90\nG0 X0 Y0 Z10\nG1 Z0 F300\nX10 (cut)\nG2 X20 Y10 I10\nM30\n"), out int port);

        Assert.Equal(100.0, Host.Output(component, 0));
        Item project = Assert.Single(Host.Station(port, ItemType.MachiningProject));
        // The project keeps its own name, while NameProgram names only the program.
        Assert.Equal("RhinoPath", project.Name());
        Assert.Equal(4, project.Targets);
        Assert.Equal("Finish", Assert.Single(Host.Station(port, ItemType.Program)).Name());
    }

    [Fact]
    public void AptFileCountsItsGotosAndAFileWithoutMotionFails()
    {
        // Two GOTO lines give two targets. One has three coordinates and the other has six,
        // position plus tool axis.
        Solve(Write("job.apt", "PARTNO / JOB\nGOTO / 0, 0, 10\nRAPID\nGOTO / 5, 0, 10, 0, 0, 1\nFINI\n"), out int port);
        Assert.Equal(2, Assert.Single(Host.Station(port, ItemType.MachiningProject)).Targets);

        // Only setup and end codes, so the expected error says the path has no targets.
        File2RobotComponent component = Solve(Write("empty.nc", "G21 G90\nM30\n"), out _);
        Assert.Contains("The path has no targets", Host.Errors(component));
    }

    [Fact]
    public void MissingFileIsAnError()
    {
        File2RobotComponent component = Solve("/nonexistent/job.nc", out int port);

        // The error message quotes the path exactly as it was given.
        Assert.Equal("The input file does not exist: /nonexistent/job.nc", Host.Errors(component));
        Assert.Empty(Host.Station(port, ItemType.Any));
    }
}
