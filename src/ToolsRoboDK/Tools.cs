using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.FileIO;

using System.Runtime.InteropServices; //InteropService

using Robodk;
using Rhino.Render;

using RoboDk.API;
using RoboDk.API.Model;

namespace ToolsRoboDK
{
    /// <summary>
    /// NO_UPDATE is first, so a default-initialised value means no update is requested.
    /// </summary>
    public enum StatusUpdate
    {
        NO_UPDATE,
        UPDATE,
        UPDATE_SIMULATE,
        UPDATE_GENERATE,
        UPDATE_SEND
    }

    public enum CompType
    {
        /// <summary>
        /// UNSET is -1 so it sits outside the valid source values 0 to 2, which fit an index into a
        /// list of choices.
        /// </summary>
        UNSET = -1,
        FROM_POINTS = 0,
        FROM_CURVE = 1,
        FROM_FILE = 2
    }

}
