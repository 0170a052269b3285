/*
 * Sets up or removes a scripted tool in a design installation found through an SDD_HOME folder,
 * driven by command-line switches and two buttons. Install runs a fixed sequence: a per-user
 * browser-emulation registry value, three library lines appended to adms.ini, two VB scripts
 * generated from resource templates, library locations inserted into the standard and project
 * sysvis.ini files, a fresh copy of the tool folder, a Script# entry in scripts.ini, and copies of
 * the installer. RollBack reverses those steps for both a failed install and the uninstall button,
 * and tells them apart by whether ProjectPath was set. Every path is rebuilt from the SDD_HOME
 * text box when a button is clicked, and log lines gather in memory until Close appends them to
 * install.log.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace install
{
    public partial class MainWindow
    {
        /// <summary>
        /// Per-user feature-control key; install adds a value named after the tool's executable
        /// under it, and RollBack deletes that value.
        /// </summary>
        private const string REGISTRY_SUB_KEY = "SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION";
        private const string BASE_FOLDER = @"C:\MiroTra";
        /// <summary>
        /// Close appends the collected log to install.log in this folder.
        /// </summary>
        private const string BASE_INSTALL_FOLDER = "C:\\MiroTra\\SystemVision Cloud Import Tool";
        /// <summary>
        /// Receives install.exe and install.exe.config as the last install step; the folder is
        /// created if it is missing.
        /// </summary>
        private const string EXTRA_INSTALL_FOLDER = "C:\\MiroTra\\Install\\SystemVision Cloud Import Tool";
        /// <summary>
        /// Appended to SDD_HOME; SetADMSVersion picks a version folder beneath it, and GetADMSPath
        /// builds the adms.ini path from both.
        /// </summary>
        private const string ADMS_PARTIAL_PATH = "\\sim\\systemvision\\win32\\adms";
        /// <summary>
        /// Names both the source folder copied from the current directory and the target folder
        /// under standard, and is the {1} argument of both script templates.
        /// </summary>
        private const string TOOL_NAME = "SVWebImport";
        private const string SDD_HOME = "SDD_HOME";
        private const string TOOLBAR_SCRIPT_NAME = "addSVWebImportMenuItem.vbs";
        private const string RUN_SVWEB_IMPORT_NAME = "runSVWebImport.vbs";
        /// <summary>
        /// All three library folders below sit under this one, so RollbackSysVisIniFile can find
        /// every line install added by the shared SVCloudLibraries text.
        /// </summary>
        private const string LIB_FOLDER = "C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries";
        private const string SVWEBLIB_FOLDER = "C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\SVWEBLIB";
        private const string PARTNERLIB_FOLDER = "C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\PARTNERLIB";
        private const string USERLIB_FOLDER = "C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\USERLIB";
        private const string SCRIPTS_INI_FILENAME = "scripts.ini";
        private const string SYSVIS_INI_FILENAME = "sysvis.ini";
        /// <summary>
        /// Section of scripts.ini that holds the numbered Script# entries.
        /// </summary>
        private const string VIEWDRAW = "ViewDraw";
        private const string SCRIPT_KEY = "Script#";

        /// <summary>
        /// Name of the newest version folder found by SetADMSVersion; while it is null, GetADMSPath
        /// returns null and every adms.ini edit is skipped.
        /// </summary>
        private string ADMSVersion;
        /// <summary>
        /// Text built up by AppendLog; nothing reaches disk until Close.
        /// </summary>
        private string Log;
        // Set by install to the project path it used, so that its rollback edits the same
        // sysvis.ini; null during an uninstall.
        private string ProjectPath;
        /// <summary>
        /// Month abbreviation, day, four-digit year and 24-hour time, prefixed to each log line.
        /// </summary>
        private const string LogDateFormat = "MMM d yyyy HH:mm:ss";
        private const string LogErrorText = "FATAL ERROR: ";
        private const string LogWarningText = "UNEXPECTED WARNING: ";

        /// <summary>
        /// Win32 profile writer; it returns 0 when the write fails, which install treats as fatal
        /// for scripts.ini.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string section,
            string key, string val, string filePath);

        /// <summary>
        /// Win32 profile reader; it returns the number of characters copied into retVal and copies
        /// def, an empty string here, when the key is absent, so 0 means missing or empty.
        /// </summary>
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section,
                 string key, string def, StringBuilder retVal,
            int size, string filePath);

        /// <summary>
        /// Reads the switches in a fixed order: an optional /complete, then /install or /uninstall,
        /// then /startingDir. SDD_HOME is worked out only after the current directory may have
        /// changed.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Process command line parameters
            string[] commandLine = Environment.GetCommandLineArgs();
            if (commandLine.Length > 1)
            {
                // Both buttons of InstallComplete end the process, so once one is pressed this
                // modal call never returns to the rest of the constructor.
                if (commandLine[1] == "/complete")
                {
                    InstallComplete ic = new InstallComplete();
                    ic.ShowDialog();
                }

                // Index of the first argument after the mode switch; it stays 1 when no mode
                // switch is given, so /startingDir may also come first.
                int firstArg = 1;
                if (commandLine[1] == "/install")
                {
                    descriptionText.Text = "This will add a new item to the Tools menu";
                    uninstallButton.Visibility = Visibility.Hidden;
                    firstArg = 2;
                }
                else if (commandLine[1] == "/uninstall")
                {
                    descriptionText.Text = "This will remove a new item to the Tools menu";
                    installButton.Visibility = Visibility.Hidden;
                    uninstallButton.Margin = new Thickness(0, 0, -68, 10);
                    firstArg = 2;
                }

                if (commandLine.Length > firstArg)
                {
                    // The rest of the command line is the folder, rejoined with single spaces
                    // because a path with spaces arrives as several arguments; for example
                    // 'C:\Program' and 'Files\Tool' become 'C:\Program Files\Tool'.
                    if (commandLine[firstArg] == "/startingDir")
                    {
                        firstArg++;

                        string startingDir = "";
                        for (int i = firstArg; i < commandLine.Length; i++)
                        {
                            startingDir += commandLine[i] + " ";
                        }

                        startingDir = startingDir.Trim();
                        // Relative paths used later ('./SVWebImport', 'install.exe' and
                        // 'install.exe.config') resolve against this folder.
                        Environment.CurrentDirectory = startingDir;
                    }
                }
            }

            // Set the SDD_HOME text box using existing current directory
            string currDir = Environment.CurrentDirectory;
            int sddHomeIndex = currDir.ToUpper().IndexOf(SDD_HOME);
            if (sddHomeIndex != -1)
            {
                // Keeps the path up to and including SDD_HOME. The match ignores
                // case because only the copy is upper-cased, so "C:\Tools\sdd_home\standard" gives
                // "C:\Tools\sdd_home".
                sddHomeTextBox.Text = currDir.Substring(0, sddHomeIndex + SDD_HOME.Length);
            }
            else
            {
                // Falls back to the highest-versioned SDD_HOME under the base folder, or an empty
                // string when none is found.
                sddHomeTextBox.Text = GetDefaultDXInstallPath();
            }

            // Brings the window to the front and keeps it above other windows.
            Activate();
            Topmost = true;
            Focus();
        }

        /// <summary>
        /// Looks at each direct subfolder of the base folder that contains an SDD_HOME folder and
        /// keeps the one whose path gives the highest version number. For 'EEVX.2.5' the pattern
        /// matches 'VX.2.5', group 1 is '2.5' and the version is 2.5, which beats a folder giving
        /// 2.4. Folders whose path does not match are ignored, and the result is empty when no
        /// folder qualifies.
        /// </summary>
        private string GetDefaultDXInstallPath()
        {
            Regex regex = new Regex(@"VX.([0-9]+.[0-9])+");
            List<string> subDirs = new List<string>(Directory.GetDirectories(BASE_FOLDER));
            double vxVersion = 0;
            string path = string.Empty;

            for (int i = 0; i < subDirs.Count; i++)
            {
                if (Directory.Exists(subDirs[i] + "\\" + SDD_HOME))
                {
                    var match = regex.Match(subDirs[i]);
                    if (match.Success && match.Groups.Count == 2)
                    {
                        float version = float.Parse(match.Groups[1].ToString());
                        // The comparison is strictly greater, so of two folders with the same
                        // version the first one listed is kept.
                        if (version > vxVersion)
                        {
                            vxVersion = version;
                            path = subDirs[i] + "\\" + SDD_HOME;
                        }
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Ends with a separator so that file names such as scripts.ini can be appended directly;
        /// the text box is read on each call, so browsing changes every later path.
        /// </summary>
        private string GetStandardPath()
        {
            return sddHomeTextBox.Text + "\\standard\\";
        }

        /// <summary>
        /// Lists folders starting with 'v1' under the adms path and keeps the last one in sorted
        /// order, so 'v10.1' and 'v10.3' give 'v10.3'. A missing folder or any other error is
        /// swallowed, and ADMSVersion then keeps its earlier value.
        /// </summary>
        private void SetADMSVersion()
        {
            try
            {
                var files = Directory.GetDirectories(sddHomeTextBox.Text + ADMS_PARTIAL_PATH, "v1*");
                if (files.Length != 0)
                {
                    Array.Sort(files);
                    ADMSVersion = Path.GetFileName(files[files.Length - 1]);
                }
            }
            catch (Exception)
            {
                // nothing to do here
            }
        }

        /// <summary>
        /// Returns null when no version folder was found, which callers take as 'no adms.ini to
        /// edit'.
        /// </summary>
        private string GetADMSPath()
        {
            if (ADMSVersion != null)
            {
                return sddHomeTextBox.Text + ADMS_PARTIAL_PATH + "\\" + ADMSVersion + "\\libs\\adms.ini";
            }
            return null;
        }

        /// <summary>
        /// Logs and shows an error, then returns null, when scripts.ini is absent; install and
        /// RollBack both stop at that point, before the wait cursor is set or any file is touched.
        /// </summary>
        private string GetScriptsIniFilePath(string standardPath)
        {
            if (!File.Exists(standardPath + SCRIPTS_INI_FILENAME))
            {
                string message = "scripts.ini not found. Is SDD_HOME set correctly?";
                AppendLog(LogWarningText + message);
                MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            return standardPath + SCRIPTS_INI_FILENAME;
        }

        private string GetToolInstallPath(string standardsPath)
        {
            return standardsPath + TOOL_NAME;
        }

        /// <summary>
        /// Finds the project folder from environment variables. It first tries WDIR_ plus the name
        /// of the folder above SDD_HOME, with dots turned into underscores. If that is unset or
        /// blank, it falls back to the only WDIR_ variable present. No WDIR_ variables, or more
        /// than one, gives null, and install then asks the user.
        /// </summary>
        private string GetWDIREnvVar()
        {
            string sddHome = sddHomeTextBox.Text;
            // The trailing separator is dropped first so that the SDD_HOME suffix test and the
            // last-folder lookup below see the bare path.
            if (sddHome.EndsWith("\\"))
            {
                sddHome = sddHome.Substring(0, sddHome.Length - 1);
            }
            if (sddHome.ToUpper().EndsWith(SDD_HOME))
            {
                sddHome = sddHome.Substring(0, sddHome.Length - SDD_HOME.Length - 1);
            }
            // Example: "C:\MiroTra\EEVX.2.5\SDD_HOME\" loses the trailing backslash, then
            // "\SDD_HOME" (its length plus one for the separator). The last folder, "EEVX.2.5",
            // gives the variable name "WDIR_EEVX_2_5".
            int lastSlash = sddHome.LastIndexOf("\\");
            sddHome = sddHome.Substring(lastSlash + 1).Replace('.', '_');
            string triedEnvVarName = "WDIR_" + sddHome;
            string projectPath = Environment.GetEnvironmentVariable(triedEnvVarName);
            if (!string.IsNullOrWhiteSpace(projectPath))
            {
                return projectPath;
            }
            List<string> wdirEnvVariables = new List<string>();
            List<string> wdirEnvVariableValues = new List<string>();
            foreach (DictionaryEntry item in Environment.GetEnvironmentVariables())
            {
                string key = item.Key.ToString();
                // The prefix test is case-sensitive.
                if (key.StartsWith("WDIR_"))
                {
                    wdirEnvVariables.Add(key);
                    wdirEnvVariableValues.Add(item.Value.ToString());
                }
            }
            if (wdirEnvVariables.Count == 0)
            {
                return null;
            }
            // With several candidates none is picked, and null is returned just as with none.
            if (wdirEnvVariables.Count == 1)
            {
                return wdirEnvVariableValues[0];
            }
            return null;
        }

        /// <summary>
        /// Copies every file of the source folder and, with copySubDirs, every subfolder
        /// recursively, creating destination folders as needed. CopyTo is called without overwrite,
        /// so an existing file of the same name throws; install deletes and recreates the tool
        /// folder before calling this. A missing source throws DirectoryNotFoundException, which
        /// install turns into a rollback.
        /// </summary>
        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            AppendLog("DirectoryCopy(): " + sourceDirName + " to " + destDirName);
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                AppendLog("DirectoryCopy(): creating destination dir");
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }
            AppendLog("DirectoryCopy(): finished copying files");

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Removes a folder tree bottom-up: files first, with attributes reset to Normal so
        /// read-only files can be deleted, then each subfolder recursively, and finally the
        /// now-empty folder with a non-recursive delete.
        /// </summary>
        private void DeleteDirectory(string target_dir)
        {
            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(target_dir, false);
        }

        /// <summary>
        /// Returns the lowest n for which Script#n under [ViewDraw] reads as missing or empty,
        /// counting up from 0; with Script#0 and Script#1 present it returns 2. Entries after a gap
        /// are not looked at.
        /// </summary>
        private int GetFreeScriptEntry(string key, string path)
        {
            var temp = new StringBuilder(255);
            int index = 0;
            while (GetPrivateProfileString(VIEWDRAW, SCRIPT_KEY + index, "", temp, 255, path) != 0)
            {
                index++;
            }
            return index;
        }

        /// <summary>
        /// Adds the three library locations to a sysvis.ini whose lines are passed in, then
        /// rewrites the file at filePath. The section header must match a whole line exactly. When
        /// it is found, the three '&lt;r&gt;' lines go straight after its first occurrence and
        /// every other line keeps its place; otherwise a blank line, the header and the three lines
        /// are appended. Null or empty contents write nothing, report an error and start RollBack.
        /// </summary>
        private void UpdateSysVisIniFile(string filePath, string[] fileContents)
        {
            if (fileContents == null || fileContents.Length == 0)
            {
                string message = "Unable to read sysvis.ini file";
                AppendLog(LogErrorText + message);
                MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                RollBack();
                return;
            }

            int indexOfSharedModelLocations = -1;
            for (int i = 0; i < fileContents.Length; i++)
            {
                if (fileContents[i] == "[SharedModelLocations]")
                {
                    indexOfSharedModelLocations = i;
                    break;
                }
            }

            // write new sysvis.ini
            var newFile = new List<string>();
            if (indexOfSharedModelLocations == -1)
            {
                // add [SharedModelLocations] at end of file
                newFile.AddRange(fileContents);
                newFile.Add("");
                newFile.Add("[SharedModelLocations]");
                newFile.Add("<r>" + SVWEBLIB_FOLDER);
                newFile.Add("<r>" + PARTNERLIB_FOLDER);
                newFile.Add("<r>" + USERLIB_FOLDER);
            }
            else
            {
                // insert after [SharedModelLocations]

                for (int i = 0; i < indexOfSharedModelLocations; i++)
                {
                    newFile.Add(fileContents[i]);
                }

                newFile.Add("[SharedModelLocations]");
                newFile.Add("<r>" + SVWEBLIB_FOLDER);
                newFile.Add("<r>" + PARTNERLIB_FOLDER);
                newFile.Add("<r>" + USERLIB_FOLDER);

                for (int i = indexOfSharedModelLocations + 1; i < fileContents.Length; i++)
                {
                    newFile.Add(fileContents[i]);
                }
            }

            File.WriteAllLines(filePath, newFile);
        }

        /// <summary>
        /// Undoes UpdateSysVisIniFile by dropping every line that contains SVCloudLibraries, the
        /// folder shared by the three library paths; the section header and all other lines stay.
        /// An unreadable or missing file is left alone without any message.
        /// </summary>
        private void RollbackSysVisIniFile(string filePath)
        {
            // Read the sysvis.ini file
            string[] fileContents = null;
            try
            {
                fileContents = File.ReadAllLines(filePath);
            }
            catch (Exception)
            {
                return;
            }

            // Remove the shared library lines
            List<string> newFile = new List<string>();
            for (int i = 0; i < fileContents.Length; i++)
            {
                if (!fileContents[i].Contains("SVCloudLibraries"))
                {
                    newFile.Add(fileContents[i]);
                }
            }
            File.WriteAllLines(filePath, newFile);
        }

        /// <summary>
        /// Prefixes the current time. Log starts null, and string concatenation treats null as
        /// empty, so the first call needs no setup.
        /// </summary>
        private void AppendLog(string line)
        {
            Log += DateTime.Now.ToString(LogDateFormat) + ": " + line + Environment.NewLine;
        }

        /// <summary>
        /// Starts the folder dialog at the current SDD_HOME text and changes that text only on OK;
        /// nothing else is recomputed until the next install or uninstall.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.SelectedPath = sddHomeTextBox.Text;

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                sddHomeTextBox.Text = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// Runs the install steps in a fixed order. A missing scripts.ini returns before the wait
        /// cursor is set and leaves the window open. Failures caught after that are logged, shown
        /// and handed to RollBack, and declining or cancelling the project path closes the window.
        /// </summary>
        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            AppendLog("Starting install");
            try
            {
                // OpenSubKey returns null when the key is absent, so SetValue then throws and the
                // catch below records only a warning; install continues either way.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_SUB_KEY, true))
                {
                    key.SetValue("SVWebImport.exe", 11001, RegistryValueKind.DWord);
                }
                AppendLog("Finished creating an Internet Explorer registry value");
            }
            catch (Exception)
            {
                AppendLog("UNEXPECTED WARNING: Could not create registry value. Logging in with LinkedIn may not work.");
            }

            string standardPath = GetStandardPath();
            string standardsScriptsIniFile = GetScriptsIniFilePath(standardPath);
            if (standardsScriptsIniFile == null)
            {
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;

            string toolInstallPath = GetToolInstallPath(standardPath);
            AppendLog("Finished getting paths");

            // The WDIR lookup can yield null; the user is then asked for a folder, and refusing or
            // cancelling closes the window with only the registry value changed.
            string projectPath = GetWDIREnvVar();
            if (projectPath == null)
            {
                AppendLog("UNEXPECTED WARNING: projectPath is still null after getting WDIR environment variable, asking user to set");
                if (MessageBox.Show("The environment variable WDIR was not found. Would you like to select the project path?", "Path Not Found", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                    if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                    {
                        projectPath = fbd.SelectedPath;
                    }
                    else
                    {
                        AppendLog("Project path not selected (cancel)");
                        Close();
                        return;
                    }
                }
                else
                {
                    AppendLog("Project path not selected (no)");
                    Close();
                    return;
                }
            }
            // Normalizes to exactly one trailing separator, so 'D:\proj\\' and 'D:\proj' both
            // become 'D:\proj\' and file names can be appended.
            projectPath = projectPath.TrimEnd('\\') + "\\";
            ProjectPath = projectPath;

            // Find path to adms.ini
            SetADMSVersion();
            // Each added line points a library name at SVCloudLibraries\NAME\lib\<version>\NAME;
            // with version 'v10.3' the first one ends in '\SVWEBLIB\lib\v10.3\SVWEBLIB'. RollBack
            // removes these lines by their three name prefixes.
            string admsIniFile = GetADMSPath();
            if (admsIniFile != null)
            {
                List<string> newContents = new List<string>();
                newContents.AddRange(File.ReadAllLines(admsIniFile));
                newContents.Add("SVWEBLIB = C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\SVWEBLIB\\lib\\"
                    + ADMSVersion + "\\SVWEBLIB");
                newContents.Add("PARTNERLIB = C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\PARTNERLIB\\lib\\"
                    + ADMSVersion + "\\PARTNERLIB");
                newContents.Add("USERLIB = C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\USERLIB\\lib\\"
                    + ADMSVersion + "\\USERLIB");
                File.WriteAllLines(admsIniFile, newContents);
                AppendLog("Finished updating adms.ini");
            }


            // Write the 2 VB script files
            try
            {
                // The resource templates are format strings: {0} becomes the standard path and {1}
                // the tool name.
                string contents = string.Format(Properties.Resources.addSVWebImportMenuItem, standardPath, TOOL_NAME);
                File.WriteAllText(standardPath + TOOLBAR_SCRIPT_NAME, contents);

                contents = string.Format(Properties.Resources.runSVWebImport, standardPath, TOOL_NAME);
                File.WriteAllText(standardPath + RUN_SVWEB_IMPORT_NAME, contents);
            }
            catch (Exception exception)
            {
                AppendLog(LogErrorText + exception.Message);
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                RollBack();
                return;
            }
            AppendLog("Finished writing the 2 VB script files");

            // copy sysvis.ini files (if it exists)
            string[] standardSysVisIniFile = null;
            string[] projectSysVisIniFile = null;

            // Both reads are allowed to fail; a missing file leaves its array null, and the
            // reconciliation below handles that.
            try
            {
                standardSysVisIniFile = File.ReadAllLines(standardPath + "\\sysvis.ini");
                AppendLog("Finished reading standardSysVisIniFile");
            }
            catch (Exception)
            {
                AppendLog("Couldn't find standardSysVisIniFile - moving on for now");
            }

            try
            {
                projectSysVisIniFile = File.ReadAllLines(projectPath + SYSVIS_INI_FILENAME);
                AppendLog("Finished reading projectSysVisIniFile");
            }
            catch (Exception)
            {
                AppendLog("Couldn't find projectSysVisIniFile - moving on for now");
            }

            bool updateSysVisIniFile = true;
            // Reconciles the two copies. If neither is present, the sysvis.ini step is skipped
            // entirely. If one is missing, it gets a copy of the other, re-read from disk so that
            // both arrays match the written files before updating.
            if ((standardSysVisIniFile == null || standardSysVisIniFile.Length == 0) && (projectSysVisIniFile == null || projectSysVisIniFile.Length == 0))
            {
                AppendLog("Couldn't find standardSysVisIniFile or projectSysVisIniFile - skipping the sysvis.ini update");
                updateSysVisIniFile = false;
            }
            else if (standardSysVisIniFile == null || standardSysVisIniFile.Length == 0)
            {
                // copy projectfile
                AppendLog("UNEXPECTED WARNING: standardSysVisIniFile is missing, copying projectSysVisIniFile");
                try
                {
                    File.WriteAllLines(standardPath + "\\sysvis.ini", projectSysVisIniFile);
                    standardSysVisIniFile = File.ReadAllLines(standardPath + "\\sysvis.ini");
                }
                catch (Exception)
                {
                    string message = "Failed to copy sysvis.ini file to the standard folder";
                    AppendLog(LogErrorText + message);
                    MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    RollBack();
                    return;
                }
                AppendLog("Finished copying projectSysVisIniFile");
            }
            else if (projectSysVisIniFile == null || projectSysVisIniFile.Length == 0)
            {
                // copy standardfile
                AppendLog("UNEXPECTED WARNING: projectSysVisIniFile is missing, copying standardSysVisIniFile");
                try
                {
                    File.WriteAllLines(projectPath + SYSVIS_INI_FILENAME, standardSysVisIniFile);
                    projectSysVisIniFile = File.ReadAllLines(projectPath + SYSVIS_INI_FILENAME);
                }
                catch (Exception)
                {
                    string message = "Failed to copy sysvis.ini file to the project folder";
                    AppendLog(LogErrorText + message);
                    MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    RollBack();
                    return;
                }
                AppendLog("Finished copying standardSysVisIniFile");
            }

            if (updateSysVisIniFile)
            {
                try
                {
                    // The project file is updated before the standard one; a failure in either
                    // starts RollBack, which strips the library lines from both files.
                    UpdateSysVisIniFile(projectPath + SYSVIS_INI_FILENAME, projectSysVisIniFile);
                    AppendLog("Finished updating projectSysVisIniFile");

                    UpdateSysVisIniFile(standardPath + SYSVIS_INI_FILENAME, standardSysVisIniFile);
                    AppendLog("Finished updating standardSysVisIniFile");
                }
                catch (Exception)
                {
                    string message = "Unable to add shared libraries to the sysvis.ini files";
                    AppendLog(LogErrorText + message);
                    MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    RollBack();
                    return;
                }
            }

            // Copy the installation folder
            try
            {
                AppendLog("Copying tool files");

                // Any earlier copy is removed first because DirectoryCopy does not overwrite
                // files; the source is the SVWebImport folder in the current directory.
                if (Directory.Exists(toolInstallPath))
                {
                    DeleteDirectory(toolInstallPath);
                    AppendLog("UNEXPECTED WARNING: Had to delete existing tool directory");
                }

                Directory.CreateDirectory(toolInstallPath);
                DirectoryCopy("./" + TOOL_NAME, toolInstallPath, true);
                AppendLog("Finished copying tool files");
            }
            catch (Exception exception)
            {
                AppendLog(LogErrorText + exception.Message);
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                RollBack();
                return;
            }

            // Add the line to scripts.ini
            AppendLog("Adding line to scripts.ini");

            var temp = new StringBuilder(255);
            // Appends the toolbar script as the next free Script# entry unless the entry just
            // before the free slot already names it. With Script#0 and Script#1 present, Script#1
            // is checked and Script#2 is written; with none, the lookup of Script#-1 finds nothing
            // and Script#0 is written.
            int index = GetFreeScriptEntry(SCRIPT_KEY, standardsScriptsIniFile);
            GetPrivateProfileString(VIEWDRAW, SCRIPT_KEY + (index - 1), "", temp, 255, standardsScriptsIniFile);
            if (temp.ToString() != TOOLBAR_SCRIPT_NAME)
            {
                // A zero return means the profile write failed, which is fatal.
                if (WritePrivateProfileString(VIEWDRAW, SCRIPT_KEY + index, TOOLBAR_SCRIPT_NAME, standardsScriptsIniFile) == 0)
                {
                    string message = "Unable to write to scripts.ini";
                    AppendLog(LogErrorText + message);
                    MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    RollBack();
                    return;
                }
            }
            AppendLog("Finished adding line to scripts.ini");

            // Copy the installer to the install folder
            try
            {
                if (!Directory.Exists(EXTRA_INSTALL_FOLDER))
                {
                    Directory.CreateDirectory(EXTRA_INSTALL_FOLDER);
                }

                // Copied by relative name, so install.exe and its config must be in the current
                // directory; existing copies are overwritten.
                File.Copy("install.exe", EXTRA_INSTALL_FOLDER + "\\install.exe", true);
                AppendLog("Finished copying install.exe");

                File.Copy("install.exe.config", EXTRA_INSTALL_FOLDER + "\\install.exe.config", true);
                AppendLog("Finished copying install.exe.config");
            }
            catch (Exception exception)
            {
                AppendLog(LogErrorText + exception.Message);
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                RollBack();
                return;
            }


            AppendLog("Install complete");
            // The custom Close resets the cursor and writes the log.
            Close();
        }

        /// <summary>
        /// Reverses the install steps for both a failed install and an uninstall. Each step
        /// tolerates a missing target: a failed registry delete is only a warning, absent script
        /// files and folders are skipped, and unreadable sysvis.ini files are left alone. An
        /// exception in the file block shows its message and closes the window, skipping the
        /// remaining steps.
        /// </summary>
        private void RollBack()
        {
            AppendLog("Starting uninstall");

            try
            {
                // DeleteValue throws when the value does not exist, and a missing key makes
                // OpenSubKey return null; both end in the warning below.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_SUB_KEY, true))
                {
                    key.DeleteValue("SVWebImport.exe");
                }
                AppendLog("Finished deleting the Internet Explorer registry value");
            }
            catch (Exception)
            {
                AppendLog("UNEXPECTED WARNING: Could not delete registry value.");
            }


            string standardPath = GetStandardPath();
            string standardsScriptsIniFile = GetScriptsIniFilePath(standardPath);
            // Returns here without closing the window, unlike the later paths.
            if (standardsScriptsIniFile == null)
            {
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            string toolInstallPath = GetToolInstallPath(standardPath);
            // A failed install rolls back the project path it used. Uninstall takes the WDIR
            // lookup and, like install, asks for the folder when that gives none; without one the
            // project sysvis.ini is left as it is.
            string projectPath = ProjectPath ?? GetWDIREnvVar();
            if (projectPath == null)
            {
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.Description = "The environment variable WDIR was not found. Select the project path.";
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    projectPath = fbd.SelectedPath;
                }
                else
                {
                    AppendLog("UNEXPECTED WARNING: Project path not selected, its sysvis.ini is not rolled back");
                }
            }
            AppendLog("Finished getting paths");

            // Find path to adms.ini
            SetADMSVersion();
            string admsIniFile = GetADMSPath();
            // Removes every line starting with one of the three library names, whether or not
            // install added it.
            if (admsIniFile != null)
            {
                List<string> contents = new List<string>();
                contents.AddRange(File.ReadAllLines(admsIniFile));
                List<string> newContents = new List<string>();

                foreach (string line in contents)
                {
                    if (!(line.StartsWith("SVWEBLIB") || line.StartsWith("PARTNERLIB") || line.StartsWith("USERLIB")))
                    {
                        newContents.Add(line);
                    }
                }
                File.WriteAllLines(admsIniFile, newContents);
                AppendLog("Finished updating adms.ini");
            }

            // Remove the files, reverse+clean up steps above
            try
            {
                if (File.Exists(standardPath + TOOLBAR_SCRIPT_NAME))
                {
                    File.Delete(standardPath + TOOLBAR_SCRIPT_NAME);
                    AppendLog("Finished deleting " + standardPath + TOOLBAR_SCRIPT_NAME);
                }

                if (File.Exists(standardPath + RUN_SVWEB_IMPORT_NAME))
                {
                    File.Delete(standardPath + RUN_SVWEB_IMPORT_NAME);
                    AppendLog("Finished deleting " + standardPath + RUN_SVWEB_IMPORT_NAME);
                }

                // Skipped when no project path was found or chosen; otherwise the path is
                // normalized to one trailing separator, as in install.
                if (projectPath != null)
                {
                    projectPath = projectPath.TrimEnd('\\') + "\\";
                    RollbackSysVisIniFile(projectPath + SYSVIS_INI_FILENAME);
                    AppendLog("Finished rolling back " + projectPath + SYSVIS_INI_FILENAME);
                }

                RollbackSysVisIniFile(standardPath + SYSVIS_INI_FILENAME);
                AppendLog("Finished rolling back " + standardPath + SYSVIS_INI_FILENAME);

                // Update the scripts.ini file
                GetFreeScriptEntry(SCRIPT_KEY, standardsScriptsIniFile);
                string[] scriptsIniFile = File.ReadAllLines(standardsScriptsIniFile);
                string newScriptsIniContents = null;

                // Remove the script line from scripts.ini
                for (int i = 0; i < scriptsIniFile.Length; i++)
                {
                    if (!Regex.IsMatch(scriptsIniFile[i], TOOLBAR_SCRIPT_NAME))
                    {
                        newScriptsIniContents += scriptsIniFile[i] + "\n";
                    }
                }
                File.WriteAllText(standardsScriptsIniFile, newScriptsIniContents);
                AppendLog("Finished rolling back scripts.ini file");

                // Remove the directory
                if (Directory.Exists(toolInstallPath))
                {
                    DeleteDirectory(toolInstallPath);
                    AppendLog("Finished deleting directory " + toolInstallPath);
                }

                // Only an uninstall removes the user library; install never creates it, so a failed
                // install (which set ProjectPath) leaves it.
                if (ProjectPath == null && Directory.Exists(USERLIB_FOLDER))
                {
                    DeleteDirectory(USERLIB_FOLDER);
                    AppendLog("Finished deleting directory C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\USERLIB");
                }
            }
            catch (Exception exception)
            {
                AppendLog(LogErrorText + exception.Message);
                MessageBox.Show(exception.Message);
                Close();
                return;
            }
            AppendLog("Uninstall complete");
            Close();
        }

        /// <summary>
        /// Hides Window.Close with new, so only calls through a MainWindow reference reset the wait
        /// cursor and append the log; a blank log writes nothing.
        /// </summary>
        public new void Close()
        {
            Mouse.OverrideCursor = null;
            if (!string.IsNullOrWhiteSpace(Log))
            {
                File.AppendAllText(BASE_INSTALL_FOLDER + "\\install.log", Log);
            }
            base.Close();
        }

        /// <summary>
        /// ProjectPath is null unless an install in this window already set it, so RollBack
        /// normally treats this as an uninstall: it looks up or asks for the project path and
        /// removes the user library folder.
        /// </summary>
        private void UninstallButton_Click(object sender, RoutedEventArgs e)
        {
            RollBack();
        }
    }
}
