/*
 * Converts Grasshopper point and vector trees into nested lists of Rhino points and normals, with
 * one inner list per branch, and passes them with opts and list_mat to CommonTools.Points_2_Mat.
 * The two trees are walked independently, so the k-th point list and the k-th normal list line up
 * only when both trees list their paths in the same order.
 */
using System.Collections.Generic;

using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Mat = System.Double[,];

namespace ToolsRoboDK
{
    class CommonToolsGH
    {
        public static void PointsGH_2_Mat(Options opts,
                                            GH_Structure<GH_Point> in_point_tree,
                                            GH_Structure<GH_Vector> in_vector_tree,
                                            List<Mat> list_mat)
        {
            List<List<Point3d>> points_list = new List<List<Point3d>>();
            List<List<Vector3d>> normals_list = new List<List<Vector3d>>();

            foreach (var path in in_point_tree.Paths)
            {
                List<GH_Point> rs_points_list = in_point_tree.get_DataList(path);
                List<Point3d> points_list_temp = new List<Point3d>();
                foreach (GH_Point rs_point in rs_points_list)
                {
                    points_list_temp.Add(rs_point.Value);
                }
                points_list.Add(points_list_temp);
            }

            // No check ties the normal branches to the point branches in count or path. An empty
            // vector tree gives an empty normals_list.
            foreach (var path in in_vector_tree.Paths)
            {
                List<GH_Vector> rs_normals_list = in_vector_tree.get_DataList(path);
                List<Vector3d> normals_list_temp = new List<Vector3d>();
                foreach (GH_Vector rs_normal in rs_normals_list)
                {
                    normals_list_temp.Add(rs_normal.Value);
                }
                normals_list.Add(normals_list_temp);
            }
            CommonTools.Points_2_Mat(opts, points_list, normals_list, list_mat);
        }
    }
}
