/*
 * Dialog that sends the typed text through SystemVisionApi using the stored access token, closes
 * itself and reports the outcome through the main window's ShowStatusMessage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DesktopWebUiV2
{
    /// <summary>
    /// Interaction logic for SendMessage.xaml
    /// </summary>
    public partial class SendMessage : Window
    {
        public SendMessage()
        {
            InitializeComponent();
            MessageTextBox.Focus();
        }

        //Ok button clicked
        public void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor stays on while the send call blocks and is reset at the end.
            Mouse.OverrideCursor = Cursors.Wait;
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            SystemVisionApi api = new SystemVisionApi(Properties.Settings.Default.auth0AccessToken);

            var response = api.SendMessage(MessageTextBox.Text);
            // The dialog closes before the result is shown, so the message appears on the main
            // window.
            Close();

            // Only status 200 counts as success; any other code, including other 2xx codes, shows
            // the failure text.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                mainWindow.ShowStatusMessage("Message sent", true);
            }
            else
            {
                mainWindow.ShowStatusMessage("Could not send message. Try again later.", false);
            }

            Mouse.OverrideCursor = null;
        }

        //Cancel button clicked
        public void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
