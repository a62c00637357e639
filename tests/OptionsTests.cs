/*
 * Covers the options editing that goes through the settings dialog and the saving of options to an
 * INI file. The dialog test handles the WinForms dialog from a timer. The timer polls for an open
 * FormSettings, types a name and presses OK or Cancel, while the context menu item is being
 * clicked. The INI tests point XDG_CONFIG_HOME at a fresh temporary folder, so each test saves and
 * loads its own file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using RhinoRoboDKgh;
using ToolsRoboDK;
using Xunit;

public class OptionsTests
{
    /// <summary>Clicks the component's options item and, in the dialog, sets the object's name and presses the button.</summary>
    static void EditInDialog(Points2RobotComponent component, string name, bool ok)
    {
        // Polls every 50 ms until the dialog is found.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            Form form = Application.OpenForms.OfType<FormSettings>().FirstOrDefault();
            // With no dialog open yet, this tick does nothing and the timer keeps ticking.
            if (form == null)
                return;
            // Stopping first makes the edit and the button press happen only once.
            timer.Stop();
            // The true argument searches nested controls, so the name box is found inside panels
            // too.
            form.Controls.Find("NameObject", true)[0].Text = name;
            ((Button)(ok ? form.AcceptButton : form.CancelButton)).PerformClick();
        };
        timer.Start();
        // Single throws unless exactly one menu item has this text.
        component.BuildContextMenu().Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "Robot Setup Options (RoboDK)").PerformClick();
        timer.Dispose();
    }

    [Fact]
    public void DialogOkSetsTheOptionsAndSolvesAgainCancelKeepsThem()
    {
        Points2RobotComponent component = Host.Component<Points2RobotComponent>(out _);
        Host.Feed(component, 0, new Rhino.Geometry.Point3d(1, 2, 3));

        EditInDialog(component, "Edited", true);
        Assert.Equal("Edited", Host.Options(component).NameObject);
        // The message output starting with the new name shows the component solved again with the
        // edited options.
        Assert.StartsWith("Object Edited", (string)Host.Output(component, 1));

        EditInDialog(component, "Cancelled", false);
        Assert.Equal("Edited", Host.Options(component).NameObject);
        // The test expects two undo records after one OK and one Cancel.
        Assert.Equal(2, component.UndoEvents.Count);
    }

    /// <summary>Options whose INI file lies in a new, empty config folder.</summary>
    static Options InNewConfigFolder()
    {
        // A new GUID gives each call its own empty folder.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        // The variable must be set before Options is built, which is why construction comes after
        // it.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        return new Options(CompType.FROM_CURVE);
    }

    [Fact]
    public void IniKeepsTheSavedFields()
    {
        Options saved = InNewConfigFolder();
        saved.ToleranceMM = 0.5; saved.ToleranceDEG = 3; saved.RDK_COM = 20600; saved.RDK_ARGS = "-NOSPLASH station.txt";
        saved.RDK_RhinoDefaults = false; saved.NameObject = "Part"; saved.NameRDK = "Cell"; saved.NameRobot = "UR10";
        saved.NameRef = "Table"; saved.NameTool = "Spindle"; saved.NameProgram = "Prog"; saved.InvertNormals = true;
        saved.CurveZigZag = false; saved.Scale = 2.5; saved.UpdateLevel = StatusUpdate.UPDATE_GENERATE;
        saved.ObjectOverride = false; saved.ExportFormat = "ply";
        saved.INI_SaveSettings();

        // This instance is of a different component type, so only values read from the INI can
        // make it match.
        Options loaded = new Options(CompType.FROM_POINTS);
        Assert.True(loaded.INI_LoadSettings());
        // Type, AdditionalInputs, CreatePoints and CheckCollisions are left out of the comparison,
        // and every other public field must round-trip.
        foreach (FieldInfo field in typeof(Options).GetFields().Where(f => !new[] { "Type", "AdditionalInputs", "CreatePoints", "CheckCollisions" }.Contains(f.Name)))
            Assert.Equal(field.GetValue(saved), field.GetValue(loaded));

        // With "in" the loaded Scale is expected to be 2.5 × 25.4 = 63.5, compared to nine decimal
        // places.
        Assert.True(loaded.INI_LoadSettings("in"));
        Assert.Equal(2.5 * 25.4, loaded.Scale, 9);
        // With "parsec" the expected Scale is the saved 2.5, which replaces the 63.5 from the
        // previous load.
        Assert.True(loaded.INI_LoadSettings("parsec"));
        Assert.Equal(2.5, loaded.Scale);
    }

    [Fact]
    public void IniMissingChangesNothing()
    {
        // Nothing has been saved in the new folder, so no INI exists there.
        Options opts = InNewConfigFolder();
        opts.NameRobot = "UR10";

        // A load that fails returns false and must keep the value already set.
        Assert.False(opts.INI_LoadSettings());
        Assert.Equal("UR10", opts.NameRobot);
    }
}
