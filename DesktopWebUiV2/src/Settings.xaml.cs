using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using DesktopWebUiV2.Properties;

namespace DesktopWebUiV2
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();
            EnforceWirePlacement.IsChecked = Properties.Settings.Default.enforceWirePlacement;
        }

        //Update the settings based on what was set
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Text that does not parse keeps the saved value instead of failing the dialog.
            Properties.Settings.Default.xScaling = GetXScaling();
            Properties.Settings.Default.yScaling = GetYScaling();
            Properties.Settings.Default.enforceWirePlacement = EnforceWirePlacement.IsChecked ?? false;
            Properties.Settings.Default.librariesFolder = LibrariesFolder.Text;

            // Settings are saved only on OK; note that Browse has already changed librariesFolder
            // in memory, so Cancel does not undo that change within this session.
            Properties.Settings.Default.Save();
            DialogResult = true;
            Close();
        }

        //Closed the settings window without saving
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        //Get the x-scaling based on what was set in the textbox
        //Returns current x-scaling setting if not set
        private double GetXScaling()
        {
            // Uses the current culture, so "1,5" and "1.5" may parse differently on different
            // machines.
            if(double.TryParse(XScaling.Text, out double result))
            {
                return result;
            }
            else
                return Properties.Settings.Default.xScaling;
        }

        //Get the y-scaling based on what was set in the textbox
        //Returns current y-scaling setting if not set
        private double GetYScaling()
        {
            if (double.TryParse(YScaling.Text, out double result))
            {
                return result;
            }
            else
                return Properties.Settings.Default.yScaling;
        }

        // Browse file directory using file explorer.
        private void LibrariesFolderBrowse_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog libraryFileChooser = new FolderBrowserDialog();
            libraryFileChooser.SelectedPath = LibrariesFolder.Text;

            // Inside this class DialogResult refers to the Windows Forms type brought in by the
            // using, not the WPF window property.
            DialogResult result = libraryFileChooser.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Properties.Settings.Default.librariesFolder = libraryFileChooser.SelectedPath;
                LibrariesFolder.Text = libraryFileChooser.SelectedPath;
            }
            libraryFileChooser.Dispose();
        }
    }
}
