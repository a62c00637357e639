// The plug-in's start: does Grasshopper's part and no more (usage in README.md). INPUT feeds File, or is a
// Rhino model: each point cloud a branch of Points (its normals the same branch of Normals), curves feed
// Curve, surfaces and Brep faces feed Surface.
//   mono example.exe [COMPONENT INPUT [NAME]] [--definition FILE] [--options]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.FileIO;
using Rhino.Geometry;

static class Program
{
    static int Main(string[] args)
    {
        List<string> words = args.ToList();
        string definition = null;
        int at = words.IndexOf("--definition");
        if (at >= 0 && at + 1 < words.Count)
        {
            definition = words[at + 1];
            words.RemoveRange(at, 2);
        }
        bool options = words.Remove("--options");

        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RhinoRoboDKgh.dll"));
        foreach (Type type in plugin.GetTypes().Where(type => typeof(GH_AssemblyInfo).IsAssignableFrom(type)))
        {
            GH_AssemblyInfo info = (GH_AssemblyInfo)Activator.CreateInstance(type);
            Console.WriteLine($"{info.Name}: {info.Description} ({info.AuthorName}, {info.Id})");
        }
        List<GH_Component> components = plugin.GetTypes()
            .Where(type => typeof(GH_Component).IsAssignableFrom(type) && !type.IsAbstract)
            .Select(type => (GH_Component)Activator.CreateInstance(type)).ToList();
        if (words.Count == 0)
        {
            foreach (GH_Component listed in components)
            {
                Console.WriteLine($"{listed.Name} ({listed.NickName}), {listed.Category} > {listed.SubCategory}: {listed.Description}");
                Console.WriteLine("  in:  " + string.Join(", ", listed.Inputs.Select(p => $"{p.Name} ({p.TypeName} {p.Access}{(p.Optional ? ", optional" : "")})")));
                Console.WriteLine("  out: " + string.Join(", ", listed.Outputs.Select(p => $"{p.Name} ({p.TypeName})")));
            }
            return 0;
        }

        GH_Component component = components.FirstOrDefault(c => c.Name == words[0] || c.NickName == words[0]);
        if (component == null)
        {
            Console.Error.WriteLine("No component named " + words[0]);
            return 2;
        }
        if (definition != null && File.Exists(definition))
        {
            component.Read(GH_Chunk.Load(definition));
        }
        if (words.Count > 1)
        {
            if (component.Inputs.Any(p => p.Name == "File"))
            {
                Feed(component, "File", new[] { words[1] });
            }
            else
            {
                Feed_Model(component, words[1]);
            }
        }
        if (words.Count > 2)
        {
            Feed(component, "Name", new[] { words[2] });
        }

        component.Solve();
        Print(component);
        if (options)
        {
            component.BuildContextMenu().Items.OfType<ToolStripMenuItem>().First(item => item.Text == "Robot Setup Options (RoboDK)").PerformClick();
            Print(component);
        }
        if (definition != null)
        {
            GH_Chunk chunk = new GH_Chunk();
            component.Write(chunk);
            chunk.Save(definition);
        }
        return 0;
    }

    /// <summary>Adds a branch of items to the input of that name, where the component has it.</summary>
    static void Feed(GH_Component component, string input, IEnumerable<object> branch)
        => component.Inputs.FirstOrDefault(p => p.Name == input)?.Branches.Add(branch.ToList());

    static void Feed_Model(GH_Component component, string path)
    {
        File3dm model = File3dm.Read(path) ?? throw new FileNotFoundException("Not a Rhino model: " + path);
        List<object> curves = new List<object>(), surfaces = new List<object>();
        foreach (File3dmObject obj in model.Objects)
        {
            switch (obj.Geometry)
            {
                case PointCloud cloud:
                    Feed(component, "Points", cloud.GetPoints().Cast<object>());
                    Feed(component, "Normals", cloud.ContainsNormals ? cloud.GetNormals().Cast<object>() : new object[0]);
                    break;
                case Curve curve:
                    curves.Add(curve);
                    break;
                case Surface surface:
                    surfaces.Add(surface);
                    break;
                case Brep brep:
                    surfaces.AddRange(brep.Faces);
                    break;
            }
        }
        Feed(component, "Curve", curves);
        Feed(component, "Surface", surfaces);
    }

    static void Print(GH_Component component)
    {
        foreach (GH_Param output in component.Outputs)
        {
            Console.WriteLine($"{output.Name}: {string.Join(", ", output.Items)}");
        }
        foreach (KeyValuePair<GH_RuntimeMessageLevel, string> message in component.RuntimeMessages)
        {
            Console.WriteLine($"{message.Key}: {message.Value}");
        }
    }
}
