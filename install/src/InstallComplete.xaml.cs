/*
 * Final dialog after setup: Yes opens a usage web page in the default browser and then ends the
 * process, while No ends it at once.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace install
{
    public partial class InstallComplete
    {

        public InstallComplete()
        {
            InitializeComponent();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.cloud-import.example/blog/import-tool#UsingImportTool");
            InstallComplete_Closing();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            InstallComplete_Closing();
        }

        /// <summary>
        /// Ends the whole process with exit code 0, not just this dialog.
        /// </summary>
        private void InstallComplete_Closing(object sender = null, System.ComponentModel.CancelEventArgs e = null)
        {
            Environment.Exit(0);
        }
    }
}
