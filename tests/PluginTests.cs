/*
 * Loads the plugin assembly from the test output folder by reflection. It checks the assembly
 * info, the three components, and their input and output names and icon size. It also checks that
 * options written into a Grasshopper chunk and read by a new component come back unchanged.
 * Finally, it checks that a hand-made chunk missing some keys still yields the keys it has, while
 * absent fields keep their defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using RhinoRoboDKgh;
using ToolsRoboDK;
using Xunit;

public class PluginTests
{
    [Fact]
    public void HostFindsTheInfoAndTheThreeComponents()
    {
        // The plugin DLL is expected next to the test binaries.
        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RhinoRoboDKgh.dll"));
        // Exactly one type may derive from GH_AssemblyInfo.
        Type info = Assert.Single(plugin.GetTypes(), type => typeof(GH_AssemblyInfo).IsAssignableFrom(type));
        Assert.Equal("RoboDK plugin for Rhino", ((GH_AssemblyInfo)Activator.CreateInstance(info)).Name);

        // Every component type is created through its parameterless constructor and keyed by Name.
        // ToDictionary throws if two components share a name.
        var components = plugin.GetTypes().Where(type => typeof(GH_Component).IsAssignableFrom(type))
            .Select(type => (GH_Component)Activator.CreateInstance(type)).ToDictionary(c => c.Name);
        // The names are sorted so the order of types in the assembly does not matter.
        Assert.Equal(new[] { "Curve(s) 2 Robot", "File 2 Robot", "Points 2 Robot" }, components.Keys.OrderBy(name => name));
        Assert.Equal(new[] { "Points", "Normals", "Name" }, components["Points 2 Robot"].Inputs.Select(p => p.Name));
        Assert.Equal(new[] { "Curve", "Surface", "Name" }, components["Curve(s) 2 Robot"].Inputs.Select(p => p.Name));
        Assert.Equal(new[] { "File" }, components["File 2 Robot"].Inputs.Select(p => p.Name));
        Assert.All(components.Values, c => Assert.Equal(new[] { "Status", "Message" }, c.Outputs.Select(p => p.Name)));
        Assert.All(components.Values, c => Assert.Equal(24, c.Icon_24x24.Width));
    }

    [Fact]
    public void DefinitionKeepsEveryWrittenField()
    {
        // Captures the very options object the callback changed, so the comparison is against what
        // was written.
        OptionsGH written = null;
        Curve2RobotComponent original = Host.Component<Curve2RobotComponent>(out _, o =>
        {
            o.AdditionalInputs = 3; o.RDK_ARGS = "-NOSPLASH"; o.NameObject = "Part"; o.NameRDK = "Cell";
            o.NameRobot = "UR10"; o.NameRef = "Table"; o.NameTool = "Spindle"; o.NameProgram = "Prog";
            o.InvertNormals = true; o.CurveZigZag = false; o.Scale = 25.4; o.CreatePoints = true;
            o.CheckCollisions = true; o.UpdateLevel = StatusUpdate.UPDATE_SEND; o.ToleranceMM = 0.1; o.ToleranceDEG = 2;
            written = o;
        });
        GH_Chunk chunk = new GH_Chunk();
        original.Write(chunk);
        // A brand-new component gets its options only from the chunk.
        Curve2RobotComponent copy = new Curve2RobotComponent();
        copy.Read(chunk);

        OptionsGH read = Host.Options(copy);
        // ObjectOverride and ExportFormat are left out of the comparison, and every other public
        // field must survive the round trip.
        foreach (FieldInfo field in typeof(Options).GetFields().Where(f => f.Name != "ObjectOverride" && f.Name != "ExportFormat"))
            Assert.Equal(field.GetValue(written), field.GetValue(read));
    }

    [Fact]
    public void ReadWithAKeyMissingStillReadsTheFieldsAfterIt()
    {
        GH_Chunk chunk = new GH_Chunk();
        // The chunk holds only four keys, and the keys between AdditionalInputs and RDK_COM are
        // absent.
        chunk.SetInt64("Type", (long)CompType.FROM_POINTS);
        chunk.SetInt64("AdditionalInputs", 0);
        chunk.SetInt32("RDK_COM", 20600);
        chunk.SetString("NameRobot", "UR10");
        Points2RobotComponent component = new Points2RobotComponent();
        component.Read(chunk);

        OptionsGH read = Host.Options(component);
        Assert.Equal(20600, read.RDK_COM);
        Assert.Equal("UR10", read.NameRobot);
        // RDK_RhinoDefaults is not in the chunk, so it is expected at its default of true.
        Assert.True(read.RDK_RhinoDefaults);
    }
}
