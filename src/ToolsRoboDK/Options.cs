/*
 * Holds the settings of one component type and persists them in two ways. The constructor sets
 * defaults per CompType, and CopyFrom or the copy constructor duplicates an instance.
 * INI_LoadSettings and INI_SaveSettings read and write a per-user INI file through kernel32
 * profile calls. Loading can also multiply Scale by a unit-to-millimetre factor. OptionsGH adds
 * Grasshopper document serialization over a partly different set of keys: Type, AdditionalInputs,
 * CreatePoints and CheckCollisions go only to Grasshopper, while ObjectOverride and ExportFormat
 * go only to the INI file.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace ToolsRoboDK
{
    public class Options
    {
        /// <summary>
        /// CopyFrom and the Grasshopper reader and writer carry this value, but the INI file does
        /// not.
        /// </summary>
        public long AdditionalInputs = 0;

        //Component type
        public CompType Type = CompType.UNSET;

        // Common
        public int RDK_COM = -1;
        public string RDK_ARGS = "";
        public bool RDK_RhinoDefaults = true;
        /// <summary>
        /// Default name, which the constructor replaces for three of the component types.
        /// </summary>
        public string NameObject = "RhinoPart";

        public string NameRDK = "";
        public string NameRobot = "";
        public string NameRef = "";
        public string NameTool = "";
        public string NameProgram = "";

        public bool CurveZigZag = true;

        public bool InvertNormals = false;

        public double Scale = 1.0;
        public bool CreatePoints = false;

        public bool CheckCollisions = false;

        /// <summary>
        /// Saved to the INI file and to Grasshopper documents as its integer value.
        /// </summary>
        public StatusUpdate UpdateLevel = StatusUpdate.UPDATE_SIMULATE;

        public double ToleranceDEG = 5; //degrees per axis
        public double ToleranceMM = 0.25; //Millimeters for XYZ axis

        /// <summary>
        /// Per-user settings file under the roaming application-data folder. Every instance
        /// computes the same path, and the INI helpers below read and write only this file.
        /// </summary>
        string ini_path = System.IO.Path.Combine(
                                            System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                                            "AltaVo\\Plugin-Rhino.ini");
        /// <summary>
        /// Section that holds every key the INI helpers read or write.
        /// </summary>
        const string ini_section = "Plugin-Rhino";

        public bool ObjectOverride = true;
        public string ExportFormat = "";

        /// <summary>
        /// WriteValueString ignores the return value, so callers get no indication of whether the
        /// write succeeded.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);


        /// <summary>
        /// The export format follows the running Rhino major version: 6 gives "ply" and any other
        /// gives "obj". PTS_FROM_MESH also turns CreatePoints on, FROM_FILE changes only the name,
        /// and every other type keeps "RhinoPart".
        /// </summary>
        public Options(CompType type)
        {
            if (Rhino.RhinoApp.Version.Major == 6)
            {
                ExportFormat = "ply";
            }
            else
            {
                ExportFormat = "obj";
            }
            Type = type;
            if (Type == CompType.PTS_FROM_MESH)
            {
                NameObject = "RhinoPts";
                CreatePoints = true;
            }
            else if (Type == CompType.FROM_CURVE)
            {
                NameObject = "RhinoCrv";
                CreatePoints = false;
            }
            else if (Type == CompType.FROM_FILE)
            {
                NameObject = "RhinoPath";
            }
        }
        /// <summary>
        /// Delegates to CopyFrom after the field initialisers have run.
        /// </summary>
        public Options(Options other)
        {
            CopyFrom(other);
        }

        /// <summary>
        /// Copies every public field, Type first. ini_path is left alone because each instance
        /// already computes the same value.
        /// </summary>
        public void CopyFrom(Options from)
        {
            Type = from.Type;

            AdditionalInputs = from.AdditionalInputs;

            RDK_COM = from.RDK_COM;
            RDK_ARGS = from.RDK_ARGS;
            RDK_RhinoDefaults = from.RDK_RhinoDefaults;
            NameObject = from.NameObject;

            NameRDK = from.NameRDK;
            NameRobot = from.NameRobot;
            NameRef = from.NameRef;
            NameTool = from.NameTool;
            NameProgram = from.NameProgram;

            CurveZigZag = from.CurveZigZag;
            InvertNormals = from.InvertNormals;
            Scale = from.Scale;
            CreatePoints = from.CreatePoints;
            CheckCollisions = from.CheckCollisions;
            UpdateLevel = from.UpdateLevel;

            ToleranceDEG = from.ToleranceDEG;
            ToleranceMM = from.ToleranceMM;
            ObjectOverride = from.ObjectOverride;
            ExportFormat = from.ExportFormat;


        }

        private void WriteValueString(string Key, string Value)
        {
            WritePrivateProfileString(ini_section, Key, Value, ini_path);
        }

        /// <summary>
        /// A missing key and a key stored as an empty string both come back as "", which the typed
        /// readers below treat as "use the default". Values longer than 254 characters are cut off
        /// by the 255-character buffer.
        /// </summary>
        private string ReadValue(string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(ini_section, Key, "", temp, 255, ini_path);
            return temp.ToString();
        }
        private string ReadValueString(string key, string value_default)
        {
            string value = ReadValue(key);
            if (value.Length == 0)
            {
                return value_default;
            }
            return value;
        }
        private bool ReadValueBool(string key, bool value_default)
        {
            string scode = ReadValue(key);
            if (scode.Length == 0)
            {
                return value_default;
            }
            // Only the exact lowercase "true" reads as true; "True" or "1" read as false, not as
            // the default.
            return scode == "true";
        }
        private void WriteValueBool(string key, bool value)
        {
            WriteValueString(key, value ? "true" : "false");
        }

        private int ReadValueInt(string key, int value_default)
        {
            string scode = ReadValue(key);
            if (scode.Length == 0)
            {
                return value_default;
            }
            // int.Parse throws on text that is not an integer, and nothing here catches it.
            // INI_LoadSettings then stops at that key, with the fields read before it already
            // changed.
            return int.Parse(scode);
        }
        private void WriteValueInt(string key, int value)
        {
            WriteValueString(key, value.ToString());
        }
        private double ReadValueDouble(string key, double value_default)
        {
            string scode = ReadValue(key);
            if (scode.Length == 0)
            {
                return value_default;
            }
            // double.Parse and the ToString in WriteValueDouble both use the current culture. A
            // value like 0.25 may therefore be stored as "0,25" and is read back correctly only
            // under a culture with the same decimal separator.
            return double.Parse(scode);
        }
        private void WriteValueDouble(string key, double value)
        {
            WriteValueString(key, value.ToString());
        }


        /// <summary>
        /// Returns false and changes nothing when the INI file is absent. Otherwise each key
        /// missing from the file keeps the field's current value, and true is returned even for a
        /// unit string the chain below does not recognise.
        /// </summary>
        public bool INI_LoadSettings(string scale_units_2_mm = "")
        {
            if (!File.Exists(ini_path))
            {
                return false;
            }
            ToleranceMM = ReadValueDouble("ToleranceMM", ToleranceMM);
            ToleranceDEG = ReadValueDouble("ToleranceDEG", ToleranceDEG);


            RDK_COM = ReadValueInt("RDK_COM", RDK_COM);
            RDK_ARGS = ReadValueString("RDK_ARGS", RDK_ARGS);
            RDK_RhinoDefaults = ReadValueBool("RDK_RhinoDefaults", RDK_RhinoDefaults);
            NameObject = ReadValueString("NameObject", NameObject);

            NameRDK = ReadValueString("NameRDK", NameRDK);
            NameRobot = ReadValueString("NameRobot", NameRobot);
            NameRef = ReadValueString("NameRef", NameRef);
            NameTool = ReadValueString("NameTool", NameTool);
            NameProgram = ReadValueString("NameProgram", NameProgram);

            InvertNormals = ReadValueBool("InvertNormals", InvertNormals);
            CurveZigZag = ReadValueBool("CurveZigZag", CurveZigZag);
            Scale = ReadValueDouble("Scale", Scale);
            // The stored integer is cast straight to StatusUpdate, so a number with no named
            // member is accepted as is.
            UpdateLevel = (StatusUpdate)ReadValueInt("UpdateLevel", (int)UpdateLevel);

            ObjectOverride = ReadValueBool("ObjectOverride", ObjectOverride);
            ExportFormat = ReadValueString("ExportFormat", ExportFormat);

            // With no unit given, Scale stays exactly as read.
            if (scale_units_2_mm == "")
            {
                return true;
            }

            // Scale is multiplied by the millimetres per unit, after it was read from the file or
            // kept as is when the file has no Scale key. For example, a stored Scale of 2 with
            // "in" becomes 2 × 25.4 = 50.8.
            if (scale_units_2_mm == "mm")
            {
                this.Scale *= 1.0;
            }
            else if (scale_units_2_mm == "m")
            {
                this.Scale *= 1000;
            }
            else if (scale_units_2_mm == "µm")
            {
                this.Scale *= 1e-3;
            }
            else if (scale_units_2_mm == "in")
            {
                this.Scale *= 25.4;
            }
            else if (scale_units_2_mm == "ft")
            {
                this.Scale *= 304.8;
            }
            else if (scale_units_2_mm == "cm")
            {
                this.Scale *= 10;
            }
            else if (scale_units_2_mm == "dm")
            {
                this.Scale *= 100;
            }
            else if (scale_units_2_mm == "mil")
            {
                // One mil is a thousandth of an inch: 1e-3 × 25.4 = 0.0254 mm.
                this.Scale *= 1e-3 * 25.4;
            }
            return true;
        }

        /// <summary>
        /// Writes the same keys INI_LoadSettings reads, so they round-trip. The unit factor is not
        /// undone, so saving after a load with a unit stores the multiplied Scale, and the next
        /// load with that unit multiplies it again.
        /// </summary>
        public void INI_SaveSettings()
        {
            WriteValueDouble("ToleranceMM", ToleranceMM);
            WriteValueDouble("ToleranceDEG", ToleranceDEG);

            WriteValueInt("RDK_COM", RDK_COM);
            WriteValueString("RDK_ARGS", RDK_ARGS);
            WriteValueBool("RDK_RhinoDefaults", RDK_RhinoDefaults);
            WriteValueString("NameObject", NameObject);

            WriteValueString("NameRDK", NameRDK);
            WriteValueString("NameRobot", NameRobot);
            WriteValueString("NameRef", NameRef);
            WriteValueString("NameTool", NameTool);
            WriteValueString("NameProgram", NameProgram);

            WriteValueBool("InvertNormals", InvertNormals);
            WriteValueBool("CurveZigZag", CurveZigZag);
            WriteValueDouble("Scale", Scale);
            WriteValueInt("UpdateLevel", (int)UpdateLevel);

            WriteValueBool("ObjectOverride", ObjectOverride);
            WriteValueString("ExportFormat", ExportFormat);
        }

    }

    /// <summary>
    /// Options plus reading and writing through Grasshopper's GH_IO serialization.
    /// </summary>
    public class OptionsGH : Options
    {
        public OptionsGH(CompType i) : base(i)
        {
        }
        public OptionsGH(OptionsGH other) : base(other)
        {
        }
        /// <summary>
        /// Stores the options under fixed keys. ExportFormat and ObjectOverride are not written, so
        /// Get_GH_Reader leaves them at whatever the instance already holds.
        /// </summary>
        public void Set_GH_Writer(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetInt64("Type", (int)Type);
            writer.SetInt64("AdditionalInputs", AdditionalInputs);
            writer.SetInt32("RDK_COM", RDK_COM);
            writer.SetString("RDK_ARGS", RDK_ARGS);
            writer.SetBoolean("RDK_RhinoDefaults", RDK_RhinoDefaults);
            writer.SetString("NameObject", NameObject);

            writer.SetString("NameRDK", NameRDK);
            writer.SetString("NameRobot", NameRobot);
            writer.SetString("NameRef", NameRef);
            writer.SetString("NameTool", NameTool);
            writer.SetString("NameProgram", NameProgram);

            writer.SetBoolean("InvertNormals", InvertNormals);
            writer.SetBoolean("CurveZigZag", CurveZigZag);
            writer.SetDouble("Scale", Scale);
            writer.SetBoolean("CreatePoints", CreatePoints);
            writer.SetBoolean("CheckCollisions", CheckCollisions);
            writer.SetInt32("UpdateLevel", (int)UpdateLevel);

            writer.SetDouble("ToleranceMM", ToleranceMM);
            writer.SetDouble("ToleranceDEG", ToleranceDEG);
        }
        public void Get_GH_Reader(GH_IO.Serialization.GH_IReader reader)
        {
            // A key that an older document lacks keeps its current value; the others are still read.
            try
            {
                // A getter that throws ends reading at that key and the exception is swallowed:
                // fields assigned above it keep their new values and those below keep their
                // current ones. Type is read as a 64-bit integer and cast to CompType.
                if (reader.ItemExists("Type")) Type = (CompType)reader.GetInt64("Type");
                if (reader.ItemExists("AdditionalInputs")) AdditionalInputs = reader.GetInt64("AdditionalInputs");
                if (reader.ItemExists("RDK_COM")) RDK_COM = reader.GetInt32("RDK_COM");
                if (reader.ItemExists("RDK_ARGS")) RDK_ARGS = reader.GetString("RDK_ARGS");
                if (reader.ItemExists("RDK_RhinoDefaults")) RDK_RhinoDefaults = reader.GetBoolean("RDK_RhinoDefaults");
                if (reader.ItemExists("NameObject")) NameObject = reader.GetString("NameObject");

                if (reader.ItemExists("NameRDK")) NameRDK = reader.GetString("NameRDK");
                if (reader.ItemExists("NameRobot")) NameRobot = reader.GetString("NameRobot");
                if (reader.ItemExists("NameRef")) NameRef = reader.GetString("NameRef");
                if (reader.ItemExists("NameTool")) NameTool = reader.GetString("NameTool");
                if (reader.ItemExists("NameProgram")) NameProgram = reader.GetString("NameProgram");

                if (reader.ItemExists("InvertNormals")) InvertNormals = reader.GetBoolean("InvertNormals");
                if (reader.ItemExists("CurveZigZag")) CurveZigZag = reader.GetBoolean("CurveZigZag");
                if (reader.ItemExists("Scale")) Scale = reader.GetDouble("Scale");
                if (reader.ItemExists("CreatePoints")) CreatePoints = reader.GetBoolean("CreatePoints");
                if (reader.ItemExists("CheckCollisions")) CheckCollisions = reader.GetBoolean("CheckCollisions");
                if (reader.ItemExists("UpdateLevel")) UpdateLevel = (StatusUpdate)reader.GetInt32("UpdateLevel");

                if (reader.ItemExists("ToleranceMM")) ToleranceMM = reader.GetDouble("ToleranceMM");
                if (reader.ItemExists("ToleranceDEG")) ToleranceDEG = reader.GetDouble("ToleranceDEG");
            }
            catch
            {

            }

        }
    }

}
