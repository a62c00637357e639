using System;

using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using System.Drawing;

namespace RhinoRoboDKgh
{
    /// <summary>
    /// Class definition of the plugin
    /// </summary>
    public class RhinoRoboDKghInfo : GH_AssemblyInfo
    {
        /// <summary>
        /// Plugin name (string)
        /// </summary>
        public override string Name
        {
            get
            {
                return "RoboDK plugin for Rhino";
            }
        }

        /// <summary>
        /// Plugin icon (graphics)
        /// </summary>
        public override Bitmap Icon
        {
            get
            {
                // Returning null leaves the add-on with no assembly icon, even though icon images
                // exist in the resources.
                return null;
            }
        }

        /// <summary>
        /// Plugin description (string)
        /// </summary>
        public override string Description
        {
            get
            {
                return "RoboDK plugin for Rhino";
            }
        }

        /// <summary>
        /// GUID of the plugin
        /// </summary>
        public override System.Guid Id
        {
            get
            {
                // This GUID identifies the assembly to Grasshopper; changing it makes saved
                // definitions treat it as a different plug-in.
                return new System.Guid("14749f01-2547-415d-8961-568ef0953f42");
            }
        }

        /// <summary>
        /// Author of the plugin
        /// </summary>
        public override string AuthorName
        {
            get
            {
                return "Sample Robotics Co.";
            }
        }

        /// <summary>
        /// Author contact email
        /// </summary>
        public override string AuthorContact
        {
            get
            {
                // An empty string means no contact is given for the plug-in.
                return "";
            }
        }
    }
}
