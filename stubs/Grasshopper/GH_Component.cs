// Stand-in for Grasshopper, Rhino's visual programming host: not Grasshopper itself. It holds only what
// the plug-in and example/ call, plus the least that a host needs to drive a component: inputs given as
// branches of items, Solve, outputs and runtime messages read back, the context menu built.
// One solve a call: no iteration over items or branches, no canvas, no document.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GH_IO.Serialization;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
    public static class Instances
    {
        /// <summary>Owner of the plug-in's dialogs; null here, where no canvas window exists.</summary>
        public static IWin32Window DocumentEditor { get; set; }
    }
}

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public enum GH_Exposure { hidden = 0, primary = 2, secondary = 4, tertiary = 8 }

    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
    }

    /// <summary>One input or output of a component; its data is a list of branches of items.</summary>
    public class GH_Param
    {
        public string TypeName, Name, NickName, Description;
        public GH_ParamAccess Access;
        public bool Optional;
        public readonly List<List<object>> Branches = new List<List<object>>();

        public IEnumerable<object> Items => Branches.SelectMany(branch => branch);
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree);
        bool SetData(int index, object data);
    }

    public abstract class GH_Component
    {
        public readonly string Name, NickName, Description, Category, SubCategory;
        public readonly List<GH_Param> Inputs = new List<GH_Param>();
        public readonly List<GH_Param> Outputs = new List<GH_Param>();
        public readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> RuntimeMessages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        public readonly List<string> UndoEvents = new List<string>();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Inputs));
            RegisterOutputParams(new GH_OutputParamManager(Outputs));
        }

        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
            => RuntimeMessages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));

        public void RecordUndoEvent(string name) => UndoEvents.Add(name);

        /// <summary>Clears the outputs; with recompute, solves again on the inputs held.</summary>
        public void ExpireSolution(bool recompute)
        {
            if (recompute)
                Solve();
            else
                Outputs.ForEach(output => output.Branches.Clear());
        }

        /// <summary>Solves once on the inputs held: messages and outputs are made anew.</summary>
        public void Solve()
        {
            RuntimeMessages.Clear();
            Outputs.ForEach(output => output.Branches.Clear());
            SolveInstance(new DataAccess(this));
        }

        /// <summary>The component's context menu, as Grasshopper builds it on a right click.</summary>
        public ContextMenuStrip BuildContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            AppendAdditionalComponentMenuItems(menu);
            return menu;
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, icon, click) { Enabled = enabled, Checked = @checked };
            menu.Items.Add(item);
            return item;
        }

        public class GH_ParamManager
        {
            readonly List<GH_Param> parameters;

            internal GH_ParamManager(List<GH_Param> parameters) { this.parameters = parameters; }

            public GH_Param this[int index] => parameters[index];

            int Add(string type, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameters.Add(new GH_Param { TypeName = type, Name = name, NickName = nickname, Description = description, Access = access });
                return parameters.Count - 1;
            }

            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Curve", name, nickname, description, access);
            public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Surface", name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Text", name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Point", name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Vector", name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Number", name, nickname, description, access);
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(List<GH_Param> parameters) : base(parameters) { }
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(List<GH_Param> parameters) : base(parameters) { }
        }

        /// <summary>Hands the held inputs to SolveInstance, each item wrapped in the type asked for
        /// (a string as GH_String, a Point3d as GH_Point); a Get* of an input with no data is false.</summary>
        class DataAccess : IGH_DataAccess
        {
            readonly GH_Component component;

            public DataAccess(GH_Component component) { this.component = component; }

            static T Cast<T>(object item) => item is T value ? value : (T)Activator.CreateInstance(typeof(T), item);

            public bool GetData<T>(int index, ref T destination)
            {
                object[] items = component.Inputs[index].Items.ToArray();
                if (items.Length == 0)
                    return false;
                destination = Cast<T>(items[0]);
                return true;
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                object[] items = component.Inputs[index].Items.ToArray();
                list.AddRange(items.Select(Cast<T>));
                return items.Length > 0;
            }

            public bool GetDataTree<T>(int index, out GH_Structure<T> tree)
            {
                tree = new GH_Structure<T>();
                List<List<object>> branches = component.Inputs[index].Branches;
                for (int i = 0; i < branches.Count; i++)
                    tree.AppendRange(branches[i].Select(Cast<T>), new GH_Path(i));
                return branches.Count > 0;
            }

            public bool SetData(int index, object data)
            {
                component.Outputs[index].Branches.Add(new List<object> { data });
                return true;
            }
        }
    }
}
