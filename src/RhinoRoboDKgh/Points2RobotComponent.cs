/*
 * Grasshopper component that sends point lists, with optional normals, to RoboDK. Points and
 * normals are read as data trees, so their branch structure reaches
 * ToolsRoboDK.CommonToolsGH.PointsGH_2_Mat, which fills a list of matrices. Mat_2_RoboDK then
 * takes that list and reports a status percentage and message, which become the outputs. OPTS is
 * built for the points input type, stored with the document through Write and Read, and edited
 * from the context-menu dialog. Each solve works on options built from it.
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
    public class Points2RobotComponent : GH_Component
    {
        /// <summary>
        /// Fixed identifier by which Grasshopper matches saved instances to this class; changing it
        /// breaks loading of existing documents.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{b04e7520-3aba-11e8-b566-0800200c9a66}");

        ToolsRoboDK.OptionsGH OPTS = new ToolsRoboDK.OptionsGH(ToolsRoboDK.CompType.FROM_POINTS);

        public Points2RobotComponent()
          : base("Points 2 Robot", "Pts2Rob",
                "Set up a list of points in RoboDK.",
                "RoboDK", "Point")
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
            => RhinoRoboDKgh.Properties.Resources.robot_points_24;

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Image ico = RhinoRoboDKgh.Properties.Resources.img_exe;
            ToolStripMenuItem item_options = Menu_AppendItem(menu, "Robot Setup Options (RoboDK)", Menu_OptionsClicked, ico, true, false);
            item_options.ToolTipText = "Open RoboDK options menu";
        }

        void Menu_OptionsClicked(Object sender, EventArgs e)
        {
            // Recorded before the dialog edits OPTS, so undo brings back the previous settings,
            // also when the dialog is cancelled.
            RecordUndoEvent("RoboDK settings changed");

            FormSettings form_settings = new FormSettings(OPTS);
            form_settings.FormUpdateImages(
                RhinoRoboDKgh.Properties.Resources.icon_exe,
                RhinoRoboDKgh.Properties.Resources.img_splash,
                RhinoRoboDKgh.Properties.Resources.questionmark);

            var result = form_settings.ShowDialog(Grasshopper.Instances.DocumentEditor);
            form_settings.Dispose();
            if (result == DialogResult.OK)
            {
                // Runs SolveInstance again so the changed OPTS take effect.
                this.ExpireSolution(true);
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access keeps the branches instead of flattening them into one list; how
            // branches map to matrices is left to PointsGH_2_Mat.
            pManager.AddPointParameter("Points", "P", "Curve Points (one or more points)", GH_ParamAccess.tree);
            pManager.AddVectorParameter("Normals", "N", "Normals", GH_ParamAccess.tree);
            pManager.AddTextParameter("Name", "O", "Name of the object created in RoboDK", GH_ParamAccess.item);

            // Normals and Name are optional; index 0, Points, is required.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Status", "S", "Percentage (%) of the path that can be accomplished (100% means no issues found)", GH_ParamAccess.item);
            pManager.AddTextParameter("Message", "M", "Status Message", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_Point> GH_pts;
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_Vector> GH_nors;
            ToolsRoboDK.OptionsGH OPTS_in = new ToolsRoboDK.OptionsGH(OPTS);

            // Missing points end the solve with no outputs.
            if (!DA.GetDataTree(0, out GH_pts)) { return; }
            // The return value is ignored, so GH_nors is passed on whether or not normals were
            // supplied.
            DA.GetDataTree(1, out GH_nors); // Optional
            // Leaves NameObject as built from OPTS when Name is not connected.
            DA.GetData(2, ref OPTS_in.NameObject); // Optional

            List<Mat> curve_points = new List<Mat>();
            // Unlike the curve component, no count check follows, and whatever PointsGH_2_Mat
            // leaves in curve_points goes straight to Mat_2_RoboDK.
            ToolsRoboDK.CommonToolsGH.PointsGH_2_Mat(OPTS_in, GH_pts, GH_nors, curve_points);

            double status = -1.0;
            string status_msg = "Unknown";
            // A negative return is a failure: status_msg becomes a runtime error and the outputs
            // stay unset.
            if (ToolsRoboDK.CommonTools.Mat_2_RoboDK(OPTS_in, curve_points, ref status, ref status_msg) < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, status_msg);
                return;
            }

            // Status is the percentage of the path that can be accomplished, where 100 means no
            // issues were found.
            DA.SetData(0, status);
            DA.SetData(1, status_msg);
            return;
        }

    }

}
