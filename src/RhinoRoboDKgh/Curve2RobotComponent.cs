/*
 * Grasshopper component that sends one or more Rhino curves to RoboDK. SolveInstance reads the
 * curves, the optional surfaces and an optional name. ToolsRoboDK.CommonTools.Curves_2_Mat turns
 * the geometry into a list of matrices, and Mat_2_RoboDK takes that list. Its status percentage
 * and message become the two outputs. The per-instance settings in OPTS are saved and restored
 * through Write and Read, edited through the context-menu dialog, and used as the base of a new
 * options object on every solve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Mat = System.Double[,];

namespace RhinoRoboDKgh
{
    public class Curve2RobotComponent : GH_Component
    {
        /// <summary>
        /// Fixed identifier by which Grasshopper matches saved instances to this class; changing it
        /// leaves existing documents unable to find the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{c835c9ca-b0b2-463b-8b89-d25c13026e95}");

        /// <summary>
        /// Settings for this component instance, created for the curve input type; the dialog edits
        /// this object and each solve builds its working options from it.
        /// </summary>
        ToolsRoboDK.OptionsGH OPTS = new ToolsRoboDK.OptionsGH(ToolsRoboDK.CompType.FROM_CURVE);

        public Curve2RobotComponent()
          : base("Curve(s) 2 Robot", "Crv2Rob",
                "Set up a curve from Rhino in RoboDK.",
                "RoboDK", "Curve")
        {
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The settings go into the same writer as the base component state, so they are saved
            // with the document and read back by Read.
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
            => RhinoRoboDKgh.Properties.Resources.robot_curves_24;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Image ico = RhinoRoboDKgh.Properties.Resources.img_exe;
            ToolStripMenuItem item_options = Menu_AppendItem(menu, "Robot Setup Options (RoboDK)", Menu_OptionsClicked, ico, true, false);
            item_options.ToolTipText = "Open RoboDK options menu";
        }

        void Menu_OptionsClicked(Object sender, EventArgs e)
        {
            // Recorded before the dialog can change OPTS, so undo returns to the earlier settings;
            // the record is made even when the dialog is cancelled.
            RecordUndoEvent("RoboDK settings changed");

            FormSettings form_settings = new FormSettings(OPTS);
            form_settings.FormUpdateImages(
                RhinoRoboDKgh.Properties.Resources.icon_exe,
                RhinoRoboDKgh.Properties.Resources.img_splash,
                RhinoRoboDKgh.Properties.Resources.questionmark);

            var result = form_settings.ShowDialog(Grasshopper.Instances.DocumentEditor);
            form_settings.Dispose();
            // Only an OK result expires the solution, which makes Grasshopper run SolveInstance
            // again with the new settings.
            if (result == DialogResult.OK)
            {
                this.ExpireSolution(true);
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve Points (one or more curves)", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to calculate curve normals (optional, it can be one or more surfaces)", GH_ParamAccess.list);
            pManager.AddTextParameter("Name", "O", "Name of the object and Program created in RoboDK (visible in the item tree)", GH_ParamAccess.item);

            // Indices follow the order of the Add calls above: 1 is Surface and 2 is Name, while
            // 0, Curve, stays required.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Status", "S", "Percentage (%) of the path that can be accomplished (100% = no issues found)", GH_ParamAccess.item);
            pManager.AddTextParameter("Message", "M", "Status Message", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> rh_curves = new List<Curve>();
            List<Surface> rh_surfaces = new List<Surface>();
            List<Mesh> rh_mesh = new List<Mesh>();
            // Working options built from OPTS; the Name input below is written into
            // OPTS_in.NameObject, not into the stored OPTS field.
            ToolsRoboDK.OptionsGH OPTS_in = new ToolsRoboDK.OptionsGH(OPTS);

            // Without curves the solve ends here and neither output is set.
            if (!DA.GetDataList(0, rh_curves)) { return; }
            DA.GetDataList(1, rh_surfaces); // Optional
            // If Name is not connected, GetData leaves NameObject at the value OPTS_in was built
            // with.
            DA.GetData(2, ref OPTS_in.NameObject); // Optional

            List<Mat> curve_points = new List<Mat>();
            // No input fills rh_mesh, so an empty mesh list is always passed; curve_points is
            // checked afterwards for what Curves_2_Mat produced.
            ToolsRoboDK.CommonTools.Curves_2_Mat(OPTS_in, rh_curves, rh_surfaces, rh_mesh, curve_points);

            // Defaults passed by reference to Mat_2_RoboDK, which can overwrite both.
            double status = -1.0;
            string status_msg = "Unknown";
            // An empty result, for example when no curve yields a matrix, is reported as an error
            // and nothing is sent to Mat_2_RoboDK.
            if (curve_points.Count <= 0)
            {
                status_msg = "No curves provided";
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, status_msg);
                return;
            }
            // A negative return signals failure; status_msg then carries the error text and the
            // outputs stay unset.
            if (ToolsRoboDK.CommonTools.Mat_2_RoboDK(OPTS_in, curve_points, ref status, ref status_msg) < 0)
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
