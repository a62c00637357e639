/*
 * Grasshopper component that loads an NC file (APT or G-Code) into RoboDK. SolveInstance takes one
 * file path and checks that the file exists. It then passes the path, with working options built
 * from OPTS, to ToolsRoboDK.CommonTools.NC_2_RoboDK, and the returned status percentage and
 * message become the outputs. OPTS is set up for the file input type, saved with the document
 * through Write and Read, and edited through the context-menu dialog, which starts a new solve
 * when confirmed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace RhinoRoboDKgh
{
    public class File2RobotComponent : GH_Component
    {
        public override Guid ComponentGuid => new Guid("{54d23744-60b7-4506-9832-794591681125}");

        /// <summary>
        /// Per-instance settings; since this component has no Name input, NameObject is never set
        /// from the canvas here.
        /// </summary>
        ToolsRoboDK.OptionsGH OPTS = new ToolsRoboDK.OptionsGH(ToolsRoboDK.CompType.FROM_FILE);

        public File2RobotComponent()
          : base("File 2 Robot", "File2Rob",
              "Load an NC file in RoboDK made for 5-axis operations, such as robot machining (APT or G-Code).",
              "RoboDK", "File")
        {
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (OPTS != null)
                OPTS.Set_GH_Writer(writer);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            if (OPTS != null)
                OPTS.Get_GH_Reader(reader);
            return base.Read(reader);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon
            => RhinoRoboDKgh.Properties.Resources.nodemachining_24;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Image ico = RhinoRoboDKgh.Properties.Resources.img_exe;
            ToolStripMenuItem item_options = Menu_AppendItem(menu, "Robot Setup Options (RoboDK)", Menu_OptionsClicked, ico, true, false);
            item_options.ToolTipText = "Open RoboDK options menu";
        }

        void Menu_OptionsClicked(Object sender, EventArgs e)
        {
            // Taken before FormSettings edits OPTS, so undo restores the earlier settings even
            // though the change is made inside the dialog.
            RecordUndoEvent("RoboDK settings changed");

            FormSettings form_settings = new FormSettings(OPTS);
            form_settings.FormUpdateImages(
                RhinoRoboDKgh.Properties.Resources.icon_exe,
                RhinoRoboDKgh.Properties.Resources.img_splash,
                RhinoRoboDKgh.Properties.Resources.questionmark);

            var result = form_settings.ShowDialog(Grasshopper.Instances.DocumentEditor);
            // The dialog is disposed as soon as ShowDialog returns; result keeps the choice that
            // is checked below.
            form_settings.Dispose();
            if (result == DialogResult.OK)
            {
                this.ExpireSolution(true);
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The only input, read as a single item, so one file is loaded per solve.
            pManager.AddTextParameter("File", "F", "File path", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Status", "S", "Percentage (%) of the path that can be accomplished (100% means no issues found)", GH_ParamAccess.item);
            pManager.AddTextParameter("Message", "M", "Status Message", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_String GH_file_path = new Grasshopper.Kernel.Types.GH_String();
            // Working options built from OPTS for this solve only.
            ToolsRoboDK.OptionsGH OPTS_in = new ToolsRoboDK.OptionsGH(OPTS);

            // With no path connected the solve stops and no outputs are set.
            if (!DA.GetData(0, ref GH_file_path)) { return; }

            string file_path = GH_file_path.ToString();
            // A path to a missing file, or an empty string, stops the solve with an error before
            // NC_2_RoboDK is called.
            if (!System.IO.File.Exists(file_path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input file does not exist: " + GH_file_path);
                return;
            }

            double status = -1.0;
            string status_msg = "Unknown";
            // A negative return means failure. status and status_msg start at -1 and Unknown, and
            // NC_2_RoboDK sets them through the ref parameters.
            if (ToolsRoboDK.CommonTools.NC_2_RoboDK(OPTS_in, file_path, ref status, ref status_msg) < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, status_msg);
                return;
            }

            DA.SetData(0, status);
            DA.SetData(1, status_msg);
            return;
        }

    }

}
