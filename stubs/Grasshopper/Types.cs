// Stand-in for Grasshopper's data types and trees (see GH_Component.cs): not Grasshopper itself.
using System.Collections.Generic;

using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public abstract class GH_Goo<T>
    {
        public T Value;

        protected GH_Goo() { }
        protected GH_Goo(T value) { Value = value; }

        public override string ToString() => Value?.ToString() ?? "";
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
    }

    public class GH_Point : GH_Goo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
    }

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
    }
}

namespace Grasshopper.Kernel.Data
{
    public class GH_Path
    {
        public readonly int[] Indices;

        public GH_Path(params int[] indices) { Indices = indices; }

        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }

    /// <summary>A tree of items: one list (branch) a path, paths in the order appended.</summary>
    public class GH_Structure<T>
    {
        readonly List<GH_Path> paths = new List<GH_Path>();
        readonly Dictionary<GH_Path, List<T>> branches = new Dictionary<GH_Path, List<T>>();

        public IList<GH_Path> Paths => paths;

        public List<T> get_DataList(GH_Path path) => branches[path];

        public void AppendRange(IEnumerable<T> items, GH_Path path)
        {
            if (!branches.TryGetValue(path, out List<T> branch))
            {
                paths.Add(path);
                branches[path] = branch = new List<T>();
            }
            branch.AddRange(items);
        }
    }
}
