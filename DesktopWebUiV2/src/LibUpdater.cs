using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;

namespace DesktopWebUiV2
{
    //Json object for the library versions file from the web
    public class LibVersions
    {
        public int SVWebLib { get; set; }
        public int PartnerLib { get; set; }
    }

    public class LibUpdater
    {
        // The libraryDownloadUrl setting, so a run can point at another server.
        private static string BASE_URL { get { return Properties.Settings.Default.libraryDownloadUrl; } }
        internal const string LOCAL_PATH = "C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries\\";

        private const string LIB_VERSIONS_FILE = "LibVersions.json";

        private const string SVWEBLIB = "SVWEBLIB";
        private const string PARTNERLIB = "PARTNERLIB";

        private const string ZIP_EXTENSION = ".zip";
        private const string TSV_EXTENSION = ".txt";

        private const string TEMP_SUFFIX = "_Temp";

        //Check for new libraries
        //Returns true if new library versions installed
        public bool CheckForUpdates()
        {
            bool update = false;

            //Get the library version file
            if (!Download(LIB_VERSIONS_FILE))
                return update;

            // Download has already stored the versions file under LOCAL_PATH, so the file is read
            // from disk rather than from the response.
            string json = File.ReadAllText(LOCAL_PATH + LIB_VERSIONS_FILE);
            if (json == null || json.Length == 0)
            {
                Utilities.AppendLog("Unable to read the lib versions file");
                return update;
            }

            // A newer number than the saved setting triggers a fresh download; equal or lower
            // numbers, including 0 from a missing field, leave the library as it is.
            LibVersions libVersions = JsonConvert.DeserializeObject<LibVersions>(json);
            //Check if SVWeb is out of date
            if (libVersions.SVWebLib > Properties.Settings.Default.svWebLibVersion)
            {
                //Download... Exit on error.
                if (!Download(SVWEBLIB + ZIP_EXTENSION))
                    return update;

                //Extract... Exit on error.
                if (!Extract(SVWEBLIB))
                    return update;

                //Success... Update the settings to reflect this version.
                Properties.Settings.Default.svWebLibVersion = libVersions.SVWebLib;
                // The version is saved only after download and extraction succeed, so a failed
                // update is tried again on the next check.
                Properties.Settings.Default.Save();

                update = true;
            }

            //Check if Partner library is out of date
            if (libVersions.PartnerLib > Properties.Settings.Default.partnerLibVersion)
            {
                //Download... Exit on error.
                if (!Download(PARTNERLIB + ZIP_EXTENSION))
                    return update;

                //Extract... Exit on error.
                if (!Extract(PARTNERLIB))
                    return update;

                //Success... Update the settings to reflect this version.
                Properties.Settings.Default.partnerLibVersion = libVersions.PartnerLib;
                Properties.Settings.Default.Save();

                update = true;
            }

            return update;
        }

        //Download file
        private bool Download(string file)
        {
            try
            {
                WebClient webClient = new WebClient();
                // Overwrites any earlier file of the same name; a missing LOCAL_PATH directory
                // makes this throw and return false.
                webClient.DownloadFile(BASE_URL + file, LOCAL_PATH + file);
            }
            catch (System.Exception e)
            {
                Utilities.AppendLog("Unable to download " + file + ": " + e.Message);
                return false;
            }

            return true;
        }

        //Unzip a library
        private bool Extract(string lib)
        {
            // True while the old folder is aside and the new one is not yet complete.
            bool restoreOld = false;
            //Rename the current directory
            try
            {
                // The old folder is moved aside first so ExtractToDirectory gets an empty target;
                // if there is no existing folder, Move throws and the update fails.
                Directory.Move(LOCAL_PATH + lib, LOCAL_PATH + lib + TEMP_SUFFIX);
                restoreOld = true;
                ZipFile.ExtractToDirectory(LOCAL_PATH + lib + ZIP_EXTENSION, LOCAL_PATH + lib);
                restoreOld = false;
                // The old copy is removed only after extraction succeeds.
                Directory.Delete(LOCAL_PATH + lib + TEMP_SUFFIX, true);
            }
            catch (Exception e)
            {
                Utilities.AppendLog("Unable to extract " + lib + ": " + e.Message);
                // A failed extraction puts the old library back, so it stays in use and the next
                // update can move it aside again.
                if (restoreOld)
                {
                    if (Directory.Exists(LOCAL_PATH + lib))
                        Directory.Delete(LOCAL_PATH + lib, true);
                    Directory.Move(LOCAL_PATH + lib + TEMP_SUFFIX, LOCAL_PATH + lib);
                }
                return false;
            }

            return true;
        }

        //Check to see if the tsv files(list of libraries in the desktop app) exist.
        public bool TSVFilesExist()
        {
            return File.Exists(LOCAL_PATH + SVWEBLIB + TSV_EXTENSION) && File.Exists(LOCAL_PATH + PARTNERLIB + TSV_EXTENSION);
        }

        //Write the list of libraries to the TSV files for the desktop app
        public void WriteTSVFile(List<ComponentVhdl> comps)
        {
            String svweblib = "Model\tDescription\tSymbol\tLibrary\n";
            String partnerlib = "Model\tDescription\tSymbol\tLibrary\n";

            foreach (ComponentVhdl comp in comps)
            {
                // The symbol column is the model name with ".1" added, e.g. "R1" becomes "R1.1".
                string row = comp.Name + "\t" + comp.DescriptionToolTip + "\t" + comp.Name + ".1\t" + comp.Lib.ToUpper() + "\n";

                // Any library other than PARTNERLIB, including an unknown one, goes to the
                // SVWEBLIB list.
                if (comp.Lib.ToUpper().Equals(PARTNERLIB))
                {
                    partnerlib += row;
                }
                else
                {
                    svweblib += row;
                }               
            }

            //Write the tsv files
            File.WriteAllText(LOCAL_PATH + SVWEBLIB + TSV_EXTENSION, svweblib);
            File.WriteAllText(LOCAL_PATH + PARTNERLIB + TSV_EXTENSION, partnerlib);
        }
    }
}
