/*
 * Static helpers for the import tool. They flatten component categories, write VHDL and SVG text
 * to temp files and wrap a file for drag and drop, centre child windows, and rewrite property
 * values using SI prefixes. Every Show*Message call appends to an in-memory log through AppendLog
 * before showing its box, and WriteLog appends that text to a file. ConvertInstPropValue routes
 * vector types through ConvertVectorValue, which runs ConvertScalarValue on each element.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;

namespace DesktopWebUiV2
{
    public static class Utilities
    {
        /// <summary>
        /// Makes one pair per category of each component. A component in ["Analog", "Shared
        /// Components"] yields only the pair keyed "Analog", and a component with no categories
        /// yields none.
        /// </summary>
        public static List<KeyValuePair<string, ComponentVhdl>> FlattenCategories(List<ComponentVhdl> components)
        {
            var flatList = components.SelectMany(component => component.Categories.Select(group => new KeyValuePair<string, ComponentVhdl>(group, component))).ToList();
            flatList.RemoveAll(component => component.Key == "Shared Components");
            return flatList;
        }

        /// <summary>
        /// CreateVhdlFile adds every path it returns here, even when the write failed.
        /// </summary>
        public static List<string> garbage = new List<string>();
        public static string CreateVhdlFile(string fileName, string fileContents)
        {
            string path = Path.GetTempPath() + fileName;

            try
            {
                File.WriteAllText(path, fileContents);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }

            garbage.Add(path);

            return path;
        }

        public static string createSVGFile(string contents)
        {
            // The file name is fixed, so each call overwrites the previous SVG; unlike
            // CreateVhdlFile, write errors propagate.
            string path = Path.GetTempPath() + "img1.svg";

            File.WriteAllText(path, contents);

            return path;
        }

        /// <summary>
        /// Writes name + ".vhd" to the temp folder and offers that single path as a file drop, set
        /// through SetFileDropList and again under DataFormats.FileDrop.
        /// </summary>
        public static DataObject CreateVhdlFileDrop(string name, string fileContents)
        {
            string path = CreateVhdlFile(name + ".vhd", fileContents);

            string[] arr = new string[] { path };

            DataObject dataObject = new DataObject();
            dataObject.SetFileDropList(new StringCollection() { path});
            dataObject.SetData(DataFormats.FileDrop, arr);

            return dataObject;
        }

        /// <summary>
        /// Expects category to be the JSON of a Category object and returns only its Name.
        /// </summary>
        public static string categoryToCategoryName(string category)
        {
            var cat = JsonConvert.DeserializeObject<Category>(category);
            return cat.Name;
        }

        public static double GetLeftForCenteredChild(Window parent, Window child)
        {
            // Example: a parent at Left 100 with Width 800 and a child of Width 400 gives 100 +
            // 200 = 300.
            return parent.Left + (parent.Width - child.Width) / 2;
        }

        public static double GetTopForCenteredChild(Window parent, Window child)
        {
            return parent.Top + (parent.Height - child.Height) / 2;
        }


        private static readonly string LogDateFormat = "MMM d yyyy HH:mm:ss";
        public static readonly string LogErrorText = "ERROR: ";
        public static readonly string LogExceptionText = "EXCEPTION: ";
        private static string Log;

        /// <summary>
        /// The element type is the text before the first underscore, so "real_vector" converts each
        /// element as "real"; a vector type without an underscore makes Substring throw.
        /// </summary>
        public static string ConvertInstPropValue(string value, string type)
        {
            if (type.Contains("vector"))
            {
                return ConvertVectorValue(value, type.Substring(0, type.IndexOf('_')));
            }

            return ConvertScalarValue(value, type);
        }

        private static Dictionary<string, string> SIPrefix2ExponentMap = new Dictionary<string, string> {
            { "MEG", "e6" },
            { "F", "e-15" },
            { "P", "e-12" },
            { "N", "e-9" },
            { "U", "e-6" },
            { "M", "e-3" },
            { "K", "e3" },
            { "G", "e9" },
            { "T", "e12" }
        };

        /// <summary>
        /// Uses the first map key, in enumeration order, found anywhere in the upper-cased,
        /// space-free value. "4.7 k" becomes "4.7K", matches K at index 3 and returns "4.7e3"; with
        /// type "time", "10 n" returns "10NS".
        /// </summary>
        private static string ConvertScalarValue(string value, string type)
        {
            string normalized = value.ToUpper().Replace(" ", "");
            foreach (var prefix in SIPrefix2ExponentMap)
            {
                var index = normalized.IndexOf(prefix.Key);
                if (index != -1)
                {
                    var value_as_string = normalized.Substring(0, index);
                    double value_as_double;

                    // For "FALSE", F sits at index 0, so the empty prefix fails to parse and the
                    // caller's unnormalized value is returned.
                    if (!Double.TryParse(value_as_string, out value_as_double))
                    {
                        // return the original value if it does not begin with a number...
                        return value;
                    }

                    if (type == "time")
                    {
                        return value_as_string + prefix.Key + "S";
                    }

                    return value_as_string + prefix.Value;
                }
            }

            // With no prefix, a time value without any S gets "SEC", so "5" becomes "5SEC"; other
            // types return the normalized text.
            if (type == "time" && !normalized.Contains("S"))
            {
                normalized += "SEC";
            }

            return normalized;
        }
        private static string ConvertVectorValue(string value, string type)
        {
            // Every parenthesis is stripped before splitting on commas, so "(1k, 2k)" becomes
            // "(1e3,2e3)".
            var values = value.Replace("(", "").Replace(")", "").Split(',');
            var converted = new List<string>();

            foreach (var val in values)
            {
                converted.Add(ConvertScalarValue(val, type));
            }

            return "(" + string.Join(",", converted) + ")";
        }

        public static void ShowInfoMessage(string msg)
        {
            AppendLog(msg);

            MessageBox.Show(msg, "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public static void ShowErrorMessage(string msg)
        {
            AppendLog(LogErrorText + msg);

            MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowExceptionMessage(string msg)
        {
            AppendLog(LogExceptionText + msg);

            MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowExceptionMessage(Exception exception)
        {
            AppendLog(LogExceptionText + exception.Message);

            MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowExceptionMessage(YesNoException exception)
        {
            AppendLog(LogExceptionText + exception.Message);

            var result = MessageBox.Show(exception.Message, "Error", MessageBoxButton.YesNo, MessageBoxImage.Error);

            // Any result other than Yes runs OnNo.
            if (result == MessageBoxResult.Yes)
            {
                exception.OnYes();
            }
            else
            {
                exception.OnNo();
            }

        }

        public static void AppendLog(string line)
        {
            Log += DateTime.Now.ToString(LogDateFormat) + ": " + line + Environment.NewLine;
        }

        /// <summary>
        /// Nothing is written if no line was logged. Otherwise a closing line is added and the text
        /// is appended to a file relative to the current directory. Log is not cleared, so a second
        /// call writes the earlier lines again.
        /// </summary>
        public static void WriteLog()
        {
            if (!string.IsNullOrWhiteSpace(Log))
            {
                AppendLog("Main window closed");

                File.AppendAllText(".\\SystemVision Cloud Import Tool.log", Log);
            }
        }
    }
}
