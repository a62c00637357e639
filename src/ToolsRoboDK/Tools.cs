using System.Collections.Generic;
using System.IO;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.FileIO;

using System.Runtime.InteropServices; //InteropService

using Rhino.Render;

using RoboDk.API;
using RoboDk.API.Model;

using Mat = System.Double[,];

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
        /// UNSET is -1 so it sits outside the valid source values 0 to 3, which fit an index into a
        /// list of choices.
        /// </summary>
        UNSET = -1,
        FROM_POINTS = 0,
        FROM_CURVE = 1,
        FROM_FILE = 2,
        PTS_FROM_MESH = 3
    }

    /// <summary>
    /// Turns Rhino points and curves into matrices of points (one row a point: x, y, z in millimetres and,
    /// with normals, i, j, k) and sets them up in RoboDK as a machining project.
    /// </summary>
    public static class CommonTools
    {
        /// <summary>
        /// One matrix for each non-empty branch of points; the branch of normals at the same index gives
        /// i, j, k when it holds one normal a point.
        /// </summary>
        public static void Points_2_Mat(Options opts, List<List<Point3d>> points_list, List<List<Vector3d>> normals_list, List<Mat> list_mat)
        {
            for (int i = 0; i < points_list.Count; i++)
            {
                if (points_list[i].Count == 0)
                {
                    continue;
                }
                bool has_normals = i < normals_list.Count && normals_list[i].Count == points_list[i].Count;
                list_mat.Add(Points_2_Rows(opts, points_list[i], has_normals ? normals_list[i] : null));
            }
        }

        /// <summary>
        /// One matrix for each valid curve, its points within opts.ToleranceMM and opts.ToleranceDEG of the
        /// curve; with surfaces, each point takes the normal of the nearest surface. With opts.CurveZigZag
        /// every second path is reversed. The components pass no mesh.
        /// </summary>
        public static void Curves_2_Mat(Options opts, List<Curve> rh_curves, List<Surface> rh_surfaces, List<Mesh> rh_mesh, List<Mat> list_mat)
        {
            int count = 0;
            foreach (Curve curve in rh_curves)
            {
                if (curve == null || !curve.IsValid)
                {
                    continue;
                }
                List<Point3d> points = curve.ToPolyline(opts.ToleranceMM / opts.Scale, RhinoMath.ToRadians(opts.ToleranceDEG), 0, 0).ToArray().ToList();
                if (opts.CurveZigZag && count % 2 == 1)
                {
                    points.Reverse();
                }
                List<Vector3d> normals = rh_surfaces.Count > 0 ? points.Select(point => Surface_Normal(rh_surfaces, point)).ToList() : null;
                list_mat.Add(Points_2_Rows(opts, points, normals));
                count++;
            }
        }

        /// <summary>
        /// The normal of the surface nearest to the point, at the point's closest point on it.
        /// </summary>
        static Vector3d Surface_Normal(List<Surface> rh_surfaces, Point3d point)
        {
            Vector3d normal = Vector3d.Zero;
            double distance_min = double.MaxValue;
            foreach (Surface surface in rh_surfaces)
            {
                if (surface == null || !surface.ClosestPoint(point, out double u, out double v))
                {
                    continue;
                }
                double distance = point.DistanceTo(surface.PointAt(u, v));
                if (distance < distance_min)
                {
                    distance_min = distance;
                    normal = surface.NormalAt(u, v);
                }
            }
            return normal;
        }

        /// <summary>
        /// Rows x, y, z times opts.Scale; with normals, also i, j, k of unit length, negated when
        /// opts.InvertNormals.
        /// </summary>
        static Mat Points_2_Rows(Options opts, List<Point3d> points, List<Vector3d> normals)
        {
            Mat mat = new double[points.Count, normals == null ? 3 : 6];
            for (int i = 0; i < points.Count; i++)
            {
                mat[i, 0] = points[i].X * opts.Scale;
                mat[i, 1] = points[i].Y * opts.Scale;
                mat[i, 2] = points[i].Z * opts.Scale;
                if (normals == null)
                {
                    continue;
                }
                Vector3d normal = normals[i];
                normal.Unitize();
                if (opts.InvertNormals)
                {
                    normal = -normal;
                }
                mat[i, 3] = normal.X;
                mat[i, 4] = normal.Y;
                mat[i, 5] = normal.Z;
            }
            return mat;
        }

        /// <summary>
        /// Adds the paths to RoboDK as one object named opts.NameObject and sets up a machining project
        /// for it. Returns a negative value on failure, with the reason in status_msg.
        /// </summary>
        public static int Mat_2_RoboDK(Options opts, List<Mat> list_mat, ref double status, ref string status_msg)
        {
            if (list_mat.Sum(mat => mat.GetLength(0)) == 0)
            {
                status_msg = "No points to send to RoboDK";
                return -1;
            }
            return Project_2_RoboDK(opts, list_mat, "", ref status, ref status_msg);
        }

        /// <summary>
        /// Loads an NC file (APT or G-code) in RoboDK as a machining project named opts.NameObject.
        /// Returns a negative value on failure, with the reason in status_msg.
        /// </summary>
        public static int NC_2_RoboDK(Options opts, string file_path, ref double status, ref string status_msg)
        {
            return Project_2_RoboDK(opts, null, file_path, ref status, ref status_msg);
        }

        /// <summary>
        /// Connects to RoboDK, takes the station, robot, frame and tool named in opts, makes the part from
        /// list_mat (or, with none, loads file_path) in a machining project and applies opts.UpdateLevel.
        /// </summary>
        static int Project_2_RoboDK(Options opts, List<Mat> list_mat, string file_path, ref double status, ref string status_msg)
        {
            RoboDK rdk = new RoboDK();
            if (!opts.RDK_RhinoDefaults)
            {
                if (opts.RDK_COM >= 0)
                {
                    rdk.RoboDKServerStartPort = opts.RDK_COM;
                }
                rdk.CommandLine = opts.RDK_ARGS;
            }
            if (!rdk.Connect())
            {
                status_msg = "Can't connect to RoboDK on port " + rdk.RoboDKServerStartPort;
                return -1;
            }
            if (!Get_Item(rdk, opts.NameRDK, ItemType.Station, out IItem station, ref status_msg)
                || !Get_Item(rdk, opts.NameRobot, ItemType.Robot, out IItem robot, ref status_msg)
                || !Get_Item(rdk, opts.NameRef, ItemType.Frame, out IItem frame, ref status_msg)
                || !Get_Item(rdk, opts.NameTool, ItemType.Tool, out IItem tool, ref status_msg))
            {
                return -1;
            }

            IItem part = null;
            if (list_mat != null)
            {
                IItem part_old = opts.ObjectOverride ? rdk.GetItemByName(opts.NameObject, ItemType.Object) : null;
                if (part_old != null)
                {
                    part_old.Delete();
                }
                foreach (Mat mat in list_mat)
                {
                    RoboDk.API.Mat path = new RoboDk.API.Mat(mat.GetLength(1), mat.GetLength(0));
                    for (int i = 0; i < mat.GetLength(0); i++)
                    {
                        for (int j = 0; j < mat.GetLength(1); j++)
                        {
                            path[j, i] = mat[i, j];
                        }
                    }
                    part = opts.CreatePoints ? rdk.AddPoints(path, part, true) : rdk.AddCurve(path, part, true);
                }
                part.SetName(opts.NameObject);
            }

            CollisionCheckOptions collisions = opts.CheckCollisions ? CollisionCheckOptions.CollisionCheckOn : CollisionCheckOptions.CollisionCheckOff;
            IItem project = rdk.AddMachiningProject(opts.NameObject, robot);
            if (frame != null)
            {
                project.SetPoseFrame(frame);
            }
            if (tool != null)
            {
                project.SetPoseTool(tool);
            }
            rdk.SetCollisionActive(collisions);
            IItem program = project.SetMachiningParameters(file_path, part);
            program.SetName(opts.NameProgram != "" ? opts.NameProgram : opts.NameObject);

            status_msg = (list_mat != null
                ? "Object " + opts.NameObject + " (" + list_mat.Count + " paths, " + list_mat.Sum(mat => mat.GetLength(0)) + " points)"
                : "Project " + opts.NameObject + " (" + Path.GetFileName(file_path) + ")")
                + ", program " + program.Name();
            if (opts.UpdateLevel == StatusUpdate.NO_UPDATE)
            {
                return 0;
            }
            UpdateResult result = program.Update(collisions);
            status_msg += ": " + result.Message;
            if (result.ValidInstructions <= 0)
            {
                return -1;
            }
            status = result.ValidRatio * 100;
            if (opts.UpdateLevel == StatusUpdate.UPDATE_SIMULATE)
            {
                program.RunProgram();
            }
            if (opts.UpdateLevel >= StatusUpdate.UPDATE_GENERATE)
            {
                program.MakeProgram();
            }
            if (opts.UpdateLevel == StatusUpdate.UPDATE_SEND)
            {
                program.SetRunType(ProgramExecutionType.RunOnRobot);
                program.RunProgram();
            }
            return 0;
        }

        /// <summary>
        /// The item of that name and type, or null for an empty name; false when RoboDK holds none.
        /// </summary>
        static bool Get_Item(RoboDK rdk, string name, ItemType type, out IItem item, ref string status_msg)
        {
            item = name == "" ? null : rdk.GetItemByName(name, type);
            if (name != "" && item == null)
            {
                status_msg = type + " not found in RoboDK: " + name;
                return false;
            }
            return true;
        }
    }
}
