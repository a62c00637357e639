using System;
using System.Collections.Generic;
using System.Linq;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using RoboDk.API;
using RoboDk.API.Model;
using ToolsRoboDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives components as Grasshopper does: options through Read, inputs as branches, Solve.</summary>
static class Host
{
    static int next_port = 30000;

    /// <summary>A component whose options are its own defaults changed by set, on a RoboDK port of its own.</summary>
    public static T Component<T>(out int port, Action<OptionsGH> set = null) where T : GH_Component, new()
    {
        T component = new T();
        OptionsGH opts = Options(component);
        opts.RDK_RhinoDefaults = false;
        opts.RDK_COM = port = next_port++;
        set?.Invoke(opts);
        GH_Chunk chunk = new GH_Chunk();
        opts.Set_GH_Writer(chunk);
        component.Read(chunk);
        return component;
    }

    /// <summary>The options that the component writes into a definition.</summary>
    public static OptionsGH Options(GH_Component component)
    {
        GH_Chunk chunk = new GH_Chunk();
        component.Write(chunk);
        OptionsGH opts = new OptionsGH(CompType.UNSET);
        opts.Get_GH_Reader(chunk);
        return opts;
    }

    public static void Feed(GH_Component component, int input, params object[] branch)
        => component.Inputs[input].Branches.Add(branch.ToList());

    public static object Output(GH_Component component, int output) => component.Outputs[output].Items.FirstOrDefault();

    public static string Errors(GH_Component component)
        => string.Join("; ", component.RuntimeMessages.Where(m => m.Key == GH_RuntimeMessageLevel.Error).Select(m => m.Value));

    /// <summary>The items of that type in the station on the port.</summary>
    public static List<Item> Station(int port, ItemType type)
    {
        RoboDK rdk = new RoboDK { RoboDKServerStartPort = port };
        rdk.Connect();
        return rdk.GetItemList(type).Cast<Item>().ToList();
    }
}
