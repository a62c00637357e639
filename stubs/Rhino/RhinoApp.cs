// Stand-in for RhinoCommon members that Rhino3dm, the served OpenNURBS package, lacks: not Rhino.
// The application here is a Rhino 7 that is not running.
using System;

namespace Rhino
{
    public static class RhinoApp
    {
        public static Version Version => new Version(7, 0);
    }
}
