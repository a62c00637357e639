// Stand-in for RoboDK, the robot simulation and offline-programming program, and for its C# API: not
// RoboDK. It keeps one station in this process for each API port and prints a line for each change that
// it makes, so that a run shows what RoboDK received. "Starting" it opens each station file named on its
// command line: this stand-in's own plain text, one "Type Name" a line (Station, Robot, Frame or Tool).
// It has no robot kinematics: an updated program reports 100% when it has at least one target.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using RoboDk.API.Model;

namespace RoboDk.API.Model
{
    public enum ItemType { Any, Station, Robot, Frame, Tool, Object, MachiningProject, Program }

    public enum CollisionCheckOptions { CollisionCheckOff, CollisionCheckOn }

    public enum ProgramExecutionType { Simulate, RunOnRobot }

    /// <summary>What a program's update found: targets that the robot can reach, and their ratio (0 to 1).</summary>
    public class UpdateResult
    {
        public int ValidInstructions;
        public double ValidRatio;
        public string Message;
    }
}

namespace RoboDk.API
{
    /// <summary>A matrix as RoboDK takes a list of points: one column a point, rows x, y, z (and i, j, k).</summary>
    public class Mat
    {
        readonly double[,] values;

        public Mat(int rows, int cols) { values = new double[rows, cols]; }

        public int Rows => values.GetLength(0);
        public int Cols => values.GetLength(1);

        public double this[int row, int col]
        {
            get => values[row, col];
            set => values[row, col] = value;
        }

        public string Column(int col) => "[" + string.Join(", ", Enumerable.Range(0, Rows).Select(row => values[row, col].ToString("0.###"))) + "]";
    }

    public interface IItem
    {
        string Name();
        void SetName(string name);
        void Delete();
        void SetPoseFrame(IItem frame);
        void SetPoseTool(IItem tool);
        IItem SetMachiningParameters(string ncfile = "", IItem partObj = null);
        UpdateResult Update(CollisionCheckOptions collisionCheck = CollisionCheckOptions.CollisionCheckOff);
        void SetRunType(ProgramExecutionType type);
        int RunProgram();
        bool MakeProgram();
    }

    /// <summary>An item of the station; its fields show what it holds.</summary>
    public class Item : IItem
    {
        readonly RoboDK rdk;
        string name;
        public readonly ItemType Type;
        public readonly List<Mat> Curves = new List<Mat>(), Points = new List<Mat>();
        public IItem Robot, Frame, Tool, Part, Program, Project;
        public int Targets;
        ProgramExecutionType runType;

        internal Item(RoboDK rdk, ItemType type, string name) { this.rdk = rdk; Type = type; this.name = name; }

        public string Name() => name;

        public void SetName(string newName)
        {
            if (newName != name)
                rdk.Log($"{Type} {name} renamed {newName}");
            name = newName;
        }

        public void Delete()
        {
            rdk.Station.Remove(this);
            rdk.Log($"{Type} {name} deleted");
        }

        public void SetPoseFrame(IItem frame)
        {
            Frame = frame;
            rdk.Log($"{Type} {name}: reference frame {frame.Name()}");
        }

        public void SetPoseTool(IItem tool)
        {
            Tool = tool;
            rdk.Log($"{Type} {name}: tool {tool.Name()}");
        }

        /// <summary>Loads an NC file (its motion blocks become the targets) or follows an object's paths,
        /// and returns the project's program, made on the first call.</summary>
        public IItem SetMachiningParameters(string ncfile = "", IItem partObj = null)
        {
            if (!string.IsNullOrEmpty(ncfile))
            {
                Targets = CountMotionBlocks(File.ReadAllLines(ncfile));
                rdk.Log($"{Type} {name} loads {Path.GetFileName(ncfile)}: {Targets} targets");
            }
            else
            {
                Item part = (Item)partObj;
                Part = part;
                Targets = part.Curves.Concat(part.Points).Sum(path => path.Cols);
                rdk.Log($"{Type} {name} follows Object {part.Name()}: {Targets} targets");
            }
            if (Program == null)
                Program = rdk.Add(new Item(rdk, ItemType.Program, name) { Project = this });
            return Program;
        }

        /// <summary>APT: GOTO records. G-code: blocks with an axis word under G0, G1, G2 or G3 (modal).</summary>
        static int CountMotionBlocks(string[] lines)
        {
            int count = 0;
            bool motion = false;
            foreach (string line in lines)
            {
                string block = Regex.Replace(line.ToUpperInvariant(), @"\(.*?\)|;.*", "").Trim();
                if (block.StartsWith("GOTO"))
                    count++;
                foreach (Match g in Regex.Matches(block, @"G\s*(\d+)(?![\d.])"))
                {
                    int code = int.Parse(g.Groups[1].Value);
                    if (code <= 3)
                        motion = true;
                    else if (code == 80)
                        motion = false;
                }
                if (motion && Regex.IsMatch(block, @"[XYZABC]\s*[-+.\d]"))
                    count++;
            }
            return count;
        }

        public UpdateResult Update(CollisionCheckOptions collisionCheck = CollisionCheckOptions.CollisionCheckOff)
        {
            int targets = ((Item)Project).Targets;
            UpdateResult result = targets > 0
                ? new UpdateResult { ValidInstructions = targets, ValidRatio = 1, Message = "Program OK" }
                : new UpdateResult { Message = "The path has no targets" };
            rdk.Log($"{Type} {name} updated ({collisionCheck}): {targets} targets, {result.ValidRatio * 100}%");
            return result;
        }

        public void SetRunType(ProgramExecutionType type) => runType = type;

        public int RunProgram()
        {
            rdk.Log(runType == ProgramExecutionType.RunOnRobot ? $"{Type} {name} sent to the robot" : $"{Type} {name} simulated");
            return 0;
        }

        public bool MakeProgram()
        {
            rdk.Log($"{Type} {name} generated");
            return true;
        }
    }

    public class RoboDK
    {
        public const int DefaultPort = 20500;
        static readonly Dictionary<int, List<Item>> stations = new Dictionary<int, List<Item>>();

        /// <summary>The API port; the command line with which RoboDK starts when none runs on that port.</summary>
        public int RoboDKServerStartPort = DefaultPort;
        public string CommandLine = "";
        internal List<Item> Station;

        public bool Connect()
        {
            lock (stations)
            {
                if (stations.TryGetValue(RoboDKServerStartPort, out Station))
                    return true;
                stations[RoboDKServerStartPort] = Station = new List<Item>();
            }
            Log($"started with \"{CommandLine}\"");
            foreach (string arg in CommandLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(arg => !arg.StartsWith("-")))
            {
                if (!File.Exists(arg))
                {
                    Log($"can't open {arg}");
                    continue;
                }
                foreach (string[] words in File.ReadAllLines(arg).Select(line => line.Trim().Split(new[] { ' ' }, 2)).Where(words => words.Length == 2 && !words[0].StartsWith("#")))
                    Add(new Item(this, (ItemType)Enum.Parse(typeof(ItemType), words[0]), words[1].Trim()));
            }
            return true;
        }

        internal void Log(string text) => Console.WriteLine($"RoboDK[{RoboDKServerStartPort}]: {text}");

        internal Item Add(Item item)
        {
            Station.Add(item);
            Log($"new {item.Type} {item.Name()}");
            return item;
        }

        /// <summary>The first item of that name (and type, unless Any); null when the station has none.</summary>
        public IItem GetItemByName(string name, ItemType type = ItemType.Any)
            => Station.FirstOrDefault(item => item.Name() == name && (type == ItemType.Any || item.Type == type));

        public List<IItem> GetItemList(ItemType type = ItemType.Any)
            => Station.Where(item => type == ItemType.Any || item.Type == type).ToList<IItem>();

        public IItem AddCurve(Mat curvePoints, IItem referenceObject = null, bool addToRef = false)
            => AddPath(curvePoints, referenceObject, addToRef, false);

        public IItem AddPoints(Mat points, IItem referenceObject = null, bool addToRef = false)
            => AddPath(points, referenceObject, addToRef, true);

        Item AddPath(Mat path, IItem referenceObject, bool addToRef, bool points)
        {
            Item item = addToRef && referenceObject != null ? (Item)referenceObject : Add(new Item(this, ItemType.Object, points ? "Points" : "Curve"));
            (points ? item.Points : item.Curves).Add(path);
            Log($"Object {item.Name()}: {(points ? "points" : "curve")} {item.Curves.Count + item.Points.Count} of {path.Cols}, first {path.Column(0)}, last {path.Column(path.Cols - 1)}");
            return item;
        }

        public IItem AddMachiningProject(string name = "Curve follow settings", IItem itemRobot = null)
        {
            Item project = Add(new Item(this, ItemType.MachiningProject, name) { Robot = itemRobot });
            if (itemRobot != null)
                Log($"{project.Type} {name}: robot {itemRobot.Name()}");
            return project;
        }

        public void SetCollisionActive(CollisionCheckOptions collisionCheck) => Log($"collision checking: {collisionCheck}");
    }
}
