/*
 * Runs the tool's main window. On start it defers to an already running copy by bringing that
 * copy's window forward and exiting. If a viewdraw process is running, it ends this process when
 * that one exits. It then checks the libraries for updates and signs the user in with a stored
 * token, a refresh token or an interactive OIDC login, and only then binds a ComponentViewModel.
 * The Designs and Components tabs share one Import button: a design goes through
 * SVDesktopDesignBuilder and a component through SVDesktopSaver, each on a BackgroundWorker while
 * the button is disabled. Tokens, expiry and username live in application settings.
 */
using DesktopWebUiV2.SymbolGen;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using Microsoft.Win32;
using Newtonsoft.Json;
using RestSharp;
using SharpVectors.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace DesktopWebUiV2
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 calls used only by the single-instance check in the constructor, to restore and
        /// focus the other instance's window.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);
        const int SW_RESTORE = 9;

        /// <summary>
        /// COM calls used by GetRunningInstances to walk the running object table and create a bind
        /// context for reading moniker names.
        /// </summary>
        [DllImport("ole32.dll")]
        static extern int CreateBindCtx(UInt32 reserved, out IBindCtx ppbc);
        [DllImport("ole32.dll")]
        public static extern void GetRunningObjectTable(Int32 reserved, out IRunningObjectTable prot);

        /// <summary>
        /// Stays null until Init runs after a successful sign-in, so ImportDesign checks it before
        /// use; Init and Refresh_Button_Click replace it.
        /// </summary>
        ComponentViewModel Model;

        /// <summary>
        /// Written only by UpdateViewOnline; null whenever the View Online button is hidden.
        /// </summary>
        string CurrentDesignURL;
        public const string INTRO_WEB_PAGE = "https://www.designcloud.example/blog/import-tool-getting-started#UsingImportTool";
        public const string UPGRADE_WEB_PAGE = "https://www.designcloud.example/subscriptions";
        public const string GUIDE_WEB_PAGE = "https://www.designcloud.example/blog/import-tool-troubleshooting-guide";

        Thread ViewDrawObserver;

        /// <summary>
        /// Holds the sign-in task started by the constructor or the Login button; Login catches its
        /// own exceptions and shuts the application down on failure.
        /// </summary>
        Task LoginTask { get; set; }
        /// <summary>
        /// Created by InitAuth0 in the constructor before any call to Login, which relies on it
        /// being set.
        /// </summary>
        private Auth0.OidcClient.Auth0Client Client;
        private void InitAuth0()
        {
            // Requesting offline_access asks the provider for a refresh token, which Login later
            // uses to renew the access token without a prompt.
            Client = new Auth0.OidcClient.Auth0Client(new Auth0.OidcClient.Auth0ClientOptions
            {
                Domain = Properties.Settings.Default.auth0Domain,
                ClientId = Properties.Settings.Default.auth0ClientID,
                Scope = "openid profile offline_access",
            });
        }
        /// <summary>
        /// Treats the token as expired a full day early. For example, with an expiry 20 hours away,
        /// now plus 24 hours is past it, so this returns true and the constructor goes through
        /// Login.
        /// </summary>
        private bool AccessTokenExpired()
        {
            return DateTime.UtcNow.AddDays(1) > Properties.Settings.Default.auth0Expiry;
        }

        async Task Login(bool tryToRefreshToken = false, bool libsUpdated = false)
        {
            try
            {
                // The refresh path is tried only when asked for and a refresh token is stored; if
                // it fails, control falls through to the interactive login below.
                if (tryToRefreshToken && !string.IsNullOrWhiteSpace(Properties.Settings.Default.auth0RefreshToken))
                {
                    RefreshTokenResult refreshResult = await Client.RefreshTokenAsync(Properties.Settings.Default.auth0RefreshToken);

                    if (!refreshResult.IsError && !string.IsNullOrWhiteSpace(refreshResult?.AccessToken))
                    {
                        Properties.Settings.Default.auth0AccessToken = refreshResult.AccessToken;
                        // The expiry is computed locally from ExpiresIn seconds. For instance,
                        // 86400 gives now plus 24 hours, which AccessTokenExpired would already
                        // count as expired at the next start.
                        Properties.Settings.Default.auth0Expiry = DateTime.UtcNow.AddSeconds(refreshResult.ExpiresIn);
                        Properties.Settings.Default.Save();

                        Init(libsUpdated);

                        return;
                    }
                }

                // The audience parameter is passed with the interactive login so the access token
                // is issued for the web API.
                Dictionary<string, string> extraParameters = new Dictionary<string, string>
                {
                    {"audience", "webapi" }
                };

                LoginResult loginResult = await Client.LoginAsync(extraParameters);

                // A cancelled or failed login ends the application, because no view model is ever
                // bound without a signed-in user.
                if (loginResult.IsError || loginResult.User == null)
                {
                    Utilities.AppendLog("User login cancelled");
                    Application.Current.Shutdown();
                    return;
                }

                // Saves the new refresh token, access token, expiry and username before Init, so
                // the next start can skip the prompt.
                Properties.Settings.Default.auth0RefreshToken = loginResult.RefreshToken;
                Properties.Settings.Default.auth0AccessToken = loginResult.AccessToken;
                Properties.Settings.Default.auth0Expiry = loginResult.AccessTokenExpiration.ToUniversalTime();
                Properties.Settings.Default.username = loginResult.User.Identity.Name;
                Properties.Settings.Default.Save();
                Init(libsUpdated);
            }
            catch (Exception e)
            {
                Utilities.AppendLog("User login exception: " + e.Message);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Binds a fresh view model carrying the library-update flag and shows the stored username.
        /// From here on, closing the main window ends the application.
        /// </summary>
        void Init(bool libsUpdated)
        {
            Model = new ComponentViewModel();
            Model.LibsUpdated = libsUpdated;
            DataContext = Model;
            Username.Text = Properties.Settings.Default.username;

            Utilities.AppendLog("Main window opened");
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        /// <summary>
        /// Order matters here: the duplicate-instance exit happens before anything is built, the
        /// observer thread starts before the UI, and sign-in waits until the library check has
        /// returned its flag.
        /// </summary>
        public MainWindow()
        {
            string curProcessName = Process.GetCurrentProcess().ProcessName;
            Process[] curSVWebImports = Process.GetProcessesByName(curProcessName);
            // Another process with the same name is running. The first process in the list is
            // focused unless it is this one, in which case the second is used.
            if (curSVWebImports.Length > 1)
            {
                Process thisProcess = Process.GetCurrentProcess();
                int processIndex = 0;
                if (curSVWebImports[0].Id == thisProcess.Id)
                    processIndex = 1;
                IntPtr hWnd = curSVWebImports[processIndex].MainWindowHandle;
                if (IsIconic(hWnd))
                {
                    ShowWindowAsync(hWnd, SW_RESTORE);
                }

                SetForegroundWindow(hWnd);
                // Exits before InitializeComponent, so the duplicate never shows a window.
                System.Environment.Exit(0);
            }

            //Monitoring of viewdraw
            try
            {
                // Looks for viewdraw once, when the thread starts; if none is running the thread
                // ends at once, otherwise it blocks until the first match exits and then kills
                // this process.
                ViewDrawObserver = new Thread(() =>
                {
                    Process[] processCollection = Process.GetProcessesByName("viewdraw");

                    if (processCollection.Length > 0)
                    {
                        processCollection[0].WaitForExit();
                        Process.GetCurrentProcess().Kill();
                    }
                });
                ViewDrawObserver.Start();
            }
            catch(Exception)
            {
                Utilities.ShowExceptionMessage("Error with the viewdraw observer. Continuing on...");
            }

            InitializeComponent();

            LibUpdater libUpdater = new LibUpdater();
            bool libsUpdated = libUpdater.CheckForUpdates();

            InitAuth0();
            
            // A still-valid token skips the network entirely; otherwise Login tries the refresh
            // token first and falls back to prompting.
            if (AccessTokenExpired())
            {
                LoginTask = Login(true, libsUpdated);
            }
            else
            {
                Init(libsUpdated);
            }
        }

        private void SortTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            ComponentViewModel vm = tb.DataContext as ComponentViewModel;

            // Steps to the next sort option and wraps around: with N names in SortPossibility,
            // value N-1 becomes N mod N, which is 0.
            vm.SortHeader = (SortPossibility)(((int)vm.SortHeader + 1) % Enum.GetNames(typeof(SortPossibility)).Length);
        }

        private void componentListView_Select(object sender, SelectionChangedEventArgs e)
        {
            // List items are key/value pairs, so the detail panel is bound to the pair's
            // ComponentVhdl value.
            if (componentListView.SelectedItem != null)
                componentDisplay.DataContext = ((KeyValuePair<string, ComponentVhdl>)componentListView.SelectedItem).Value;
        }

        private void componentListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (componentListView.SelectedItem == null)
            {
                return;
            }

            // Retrieve the coordinates of the mouse position.
            System.Windows.Point pt = e.GetPosition(this);

            // Perform the hit test against a given portion of the visual object tree.
            VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(hitTestHandler), new PointHitTestParameters(pt));

            // Only a press on the selected component drags it out as a .vhd file.
            if (((FrameworkElement)sender).DataContext is KeyValuePair<string, ComponentVhdl> pair && pair.Equals(componentListView.SelectedItem))
                DragDrop.DoDragDrop(componentListView, Utilities.CreateVhdlFileDrop(pair.Value.Name, pair.Value.Src), DragDropEffects.Copy);
        }

        /// <summary>
        /// Returning Continue for every hit lets the hit test visit every visual under the point.
        /// </summary>
        private HitTestResultBehavior hitTestHandler(HitTestResult result)
        {
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// The default parameters allow the method to be called directly as well as from the
        /// Closing event.
        /// </summary>
        private void Window_Closing(object sender = null, System.ComponentModel.CancelEventArgs e = null)
        {
            Utilities.WriteLog();

            // Without keepLogin, only the username and access token are cleared; the refresh token
            // and expiry stay stored.
            if (!Properties.Settings.Default.keepLogin)
            {
                Properties.Settings.Default.username = null;
                Properties.Settings.Default.auth0AccessToken = null;
                Properties.Settings.Default.Save();
            }

            // Deletes every file path listed in Utilities.garbage, then aborts the viewdraw
            // observer thread.
            for (int i = 0; i < Utilities.garbage.Count(); i++)
            {
                File.Delete(Utilities.garbage[i]);
            }
            ViewDrawObserver.Abort();
        }

        private void Settings_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Settings settingsWindow = new Settings();
            settingsWindow.Left = Utilities.GetLeftForCenteredChild(this, settingsWindow);
            settingsWindow.Top = Utilities.GetTopForCenteredChild(this, settingsWindow);
            settingsWindow.ShowDialog();
        }

        private void Refresh_Button_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the view model that is bound and that ImportDesign reads, keeping its
            // LibsUpdated.
            Model = new ComponentViewModel { LibsUpdated = Model != null && Model.LibsUpdated };
            DataContext = Model;
        }

        private void Login_Button_Click(object sender, RoutedEventArgs e)
        {
            // Called with its defaults, Login skips the refresh attempt and passes false for
            // libsUpdated, so the rebuilt model loses the flag set at start-up.
            LoginTask = Login();
        }

        private void GettingStarted_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(INTRO_WEB_PAGE);
        }

        private void Guide_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(GUIDE_WEB_PAGE);
        }

        private void SendMessage_Click(object sender, RoutedEventArgs e)
        {
            SendMessage sendMessageWindow = new SendMessage();
            sendMessageWindow.Left = Utilities.GetLeftForCenteredChild(this, sendMessageWindow);
            sendMessageWindow.Top = Utilities.GetTopForCenteredChild(this, sendMessageWindow);
            sendMessageWindow.ShowDialog();
        }

        /// <summary>
        /// On the Designs tab, View Online visibility depends on the selected design, and Save
        /// Model is hidden because it only applies to components.
        /// </summary>
        private void Designs_MouseUp(object sender, MouseButtonEventArgs e) 
        {
            SearchField.Watermark = "Search Designs";
            UpdateViewOnline();

            SaveModelButton.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Components_MouseUp(object sender, MouseButtonEventArgs e) 
        {
            SearchField.Watermark = "Search Components";
            ViewOnlineButton.Visibility = System.Windows.Visibility.Hidden;

            SaveModelButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void StatusText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start(UPGRADE_WEB_PAGE);
        }

        private void designsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items are DesignEntityAndDTO; any other or missing selection is ignored.
            DesignEntityAndDTO design = designsListView.SelectedItem as DesignEntityAndDTO;
            if (design == null)
            {
                return;
            }

            if (design.designDTO == null)
            {
                //This is a lite DTO, we need to get the full design
                design.loadVisible = true;

                // Fetches the full design on a worker thread while loadVisible drives the loading
                // indicator. The completion handler runs back on the UI thread.
                BackgroundWorker getFullDTO = new BackgroundWorker();
                getFullDTO.DoWork += delegate (object send, DoWorkEventArgs ev)
                {
                    SystemVisionApi sysVisApi = new SystemVisionApi(Properties.Settings.Default.auth0AccessToken);
                    design.designDTO = sysVisApi.GetDetailedDesign(design.designEntity);
                };

                getFullDTO.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs ev)
                {
                    design.loadVisible = false;
                    if (ev.Error != null || design.designDTO == null)
                        Utilities.ShowErrorMessage("Could not load the selected design");
                    // UpdateViewOnline rereads the current selection, so if the user picked
                    // another design during the fetch, the button reflects that design.
                    UpdateViewOnline();
                };

                getFullDTO.RunWorkerAsync();
            }
            else
            {
                //We already have the full design
                UpdateViewOnline();
            }
        }

        /// <summary>
        /// Returns null when the table or its enumerator is unavailable; otherwise it returns every
        /// registered object whose display name contains progName, compared without regard to case.
        /// </summary>
        private static List<Object> GetRunningInstances(string progName)
        {
            IRunningObjectTable rot;
            GetRunningObjectTable(0, out rot);
            if (rot == null) return null;

            IEnumMoniker monikerEnumerator;
            rot.EnumRunning(out monikerEnumerator);
            if (monikerEnumerator == null) return null;

            monikerEnumerator.Reset();

            List<object> instances = new List<object>();
            IntPtr fetched = IntPtr.Zero;
            IMoniker[] monikers = new IMoniker[1];

            List<string> rotNames = new List<string>();
            // Fetches one moniker at a time; Next returns 0 while a moniker was delivered. Passing
            // IntPtr.Zero for the fetched count means the count is not reported back.
            while (monikerEnumerator.Next(1, monikers, fetched) == 0)
            {
                IBindCtx context;
                CreateBindCtx(0, out context);
                if (context == null) continue;

                string name = null;
                monikers[0].GetDisplayName(context, null, out name);
                if (name.ToUpper().Contains(progName.ToUpper()))
                {
                    object instance;
                    rot.GetObject(monikers[0], out instance);

                    if (instance == null)
                        continue;
                    instances.Add(instance);
                }
            }

            return instances;
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            List<Object> viewDrawInstances = GetRunningInstances("viewdraw");

            TabItem selected = designAndComponentTabView.SelectedItem as TabItem;

            // The branch is chosen by the selected tab's header text, so renaming the Designs tab
            // header would route every import to ImportComponent.
            if (selected.Header.ToString() == "Designs")
                ImportDesign();
            else
                ImportComponent();
        }

        private void ImportDesign()
        {
            Utilities.AppendLog("Importing a design");

            // A design with only its lite entity has no designDTO yet, because the full fetch has
            // not finished or has failed.
            if (designsListView.SelectedItem == null || (designsListView.SelectedItem as DesignEntityAndDTO).designDTO == null)
            {
                Utilities.ShowErrorMessage("Cannot find the selected design");
            }
            else if (Model == null || Model.AllItems == null || Model.AllItems.Source == null)
            {
                Utilities.ShowErrorMessage("Cannot find the component collection");
            }
            else
            {
                try
                {
                    DesignEntityAndDTO selectedDesign = designsListView.SelectedItem as DesignEntityAndDTO;
                    Utilities.AppendLog("Got the selected design");

                    DesignDTO design = selectedDesign.designDTO;
                    // ToList on the next line copies the pairs into a separate list, so the
                    // builder does not see later changes to the bound collection.
                    IEnumerable<KeyValuePair<string, ComponentVhdl>> items = (ObservableCollection<KeyValuePair<string, ComponentVhdl>>)Model.AllItems.Source;
                    Utilities.AppendLog("Got the components");

                    List<KeyValuePair<string, ComponentVhdl>> components = items.ToList();
                    Utilities.AppendLog("Created the components list");

                    SVDesktopDesignBuilder builder = new SVDesktopDesignBuilder(design, components, Properties.Settings.Default.xScaling, Properties.Settings.Default.yScaling);
                    Utilities.AppendLog("Created the builder");
                    SystemVisionApi sysVisApi = new SystemVisionApi(Properties.Settings.Default.auth0AccessToken);

                    ShowStatusMessage("Running...", true);

                    // Disabling the button keeps a second import from starting until
                    // RunWorkerCompleted re-enables it.
                    ImportButton.IsEnabled = false;

                    bool success = false;

                    BackgroundWorker importFile = new BackgroundWorker();
                    // Exceptions are caught and shown inside DoWork, so RunWorkerCompleted never
                    // sees an Error. The captured success flag, set on the worker thread and read
                    // after DoWork ends, is what decides the outcome.
                    importFile.DoWork += delegate (object sender, DoWorkEventArgs args)
                    {
                        try
                        {
                            builder.SendDesignToDesktop();
                            success = true;
                        }
                        catch (YesNoException yesNoEx)
                        {
                            Utilities.ShowExceptionMessage(yesNoEx);
                        }
                        catch (Exception f)
                        {
                            Utilities.ShowExceptionMessage(f);
                        }
                    };

                    importFile.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs args)
                    {
                        if (success)
                        {
                            ShowStatusMessage("Design import complete", success);
                            // The API is told about the import only after a successful run, using
                            // the design and revision IDs.
                            sysVisApi.DesignImported(design.DesignID, design.RevisionID);
                        }


                        else
                            ShowStatusMessage("Design import unsuccessful", success);

                        ImportButton.IsEnabled = true;
                    };

                    importFile.RunWorkerAsync();
                }
                catch (Exception f)
                {
                    Utilities.ShowExceptionMessage(f);
                }
            }
        }

        private void ImportComponent()
        {
            try
            {
                if (componentListView.SelectedItem == null)
                {
                    Utilities.ShowErrorMessage("Please select a component");
                    return;
                }

                // The pair is copied before the worker starts, so a later change of selection does
                // not affect which component is imported.
                KeyValuePair<string, ComponentVhdl> compPair = (KeyValuePair<string, ComponentVhdl>)componentListView.SelectedItem;
                SVDesktopSaver saver = new SVDesktopSaver();

                ShowStatusMessage("Running...", true);

                ImportButton.IsEnabled = false;

                bool success = false;

                BackgroundWorker importFile = new BackgroundWorker();
                importFile.DoWork += delegate (object sender, DoWorkEventArgs args)
                {
                    try
                    {
                        saver.ImportComponent(compPair.Value);
                        success = true;
                    }
                    catch (Exception f)
                    {
                        Utilities.ShowExceptionMessage(f);
                    }
                };

                importFile.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs args)
                {
                    if (success)
                        ShowStatusMessage("The component is in the user library", true);
                    else
                        ShowStatusMessage("Component import unsuccessful", false);

                    ImportButton.IsEnabled = true;
                };

                importFile.RunWorkerAsync();
            }
            catch (Exception f)
            {
                Utilities.ShowExceptionMessage(f);
            }
        }

        public void ShowStatusMessage(string msg, bool success)
        {
            // Clearing first detaches the StatusText click handler and resets its cursor, so a new
            // status message is not clickable.
            ClearStatusMessage();

            Utilities.AppendLog("STATUS: " + msg);

            // Green for success and red for failure; the font size is reset on every message.
            StatusText.Foreground = new SolidColorBrush(success ? Colors.Green : Colors.Red);

            StatusText.FontSize = 18;
            StatusText.Text = msg;
        }

        public void ClearStatusMessage()
        {
            StatusText.Text = null;
            StatusText.Cursor = null;
            // Removing the handler is harmless when it is not attached, so this can run on every
            // message.
            StatusText.MouseLeftButtonUp -= StatusText_MouseLeftButtonUp;
        }

        private void ViewOnlineButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the URL built by UpdateViewOnline; a failure to start it is reported along
                // with that URL.
                Process.Start(CurrentDesignURL);
            }
            catch (Exception)
            {
                Utilities.ShowErrorMessage("Couldn't find the design at the following URL: " + CurrentDesignURL);
            }
        }

        private void SaveModelButton_Click(object sender, RoutedEventArgs e)
        {
            if (componentListView.SelectedItem == null)
            {
                Utilities.ShowErrorMessage("Please select a component");
                return;
            }

            //Get the selected component pair
            ComponentVhdl vhdl = ((KeyValuePair<string, ComponentVhdl>)componentListView.SelectedItem).Value;

            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Title = "Save Component";

            // A SPICE model is saved as a .mod file; every other type is saved as VHDL .vhd.
            if (vhdl.ModelType == (int)ModelType.Spice)
            {
                fileDialog.Filter = "SPICE File|*.mod|All Files|*.*";
                // The suggested name is the component name plus an extension, prefixed by
                // InitialDirectory, which nothing here sets.
                fileDialog.FileName = fileDialog.InitialDirectory + vhdl.Name + ".mod";
            }
            else
            {
                fileDialog.Filter = "VHDL File|*.vhd|All Files|*.*";
                fileDialog.FileName = fileDialog.InitialDirectory + vhdl.Name + ".vhd";
            }

            if (fileDialog.ShowDialog() == true && fileDialog.FileName != "")
            {
                // Writes the component's Src text unchanged, whichever extension was chosen.
                File.WriteAllText(fileDialog.FileName, vhdl.Src);
            }
        }


        private void UpdateViewOnline()
        {
            DesignEntityAndDTO designEntityAndDTO = designsListView.SelectedItem as DesignEntityAndDTO;

            if (designEntityAndDTO == null)
            {
                CurrentDesignURL = null;
                ViewOnlineButton.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            DesignDTO design = designEntityAndDTO.designDTO;

            // Both host and path must be non-blank. For example, host "host" and path "designs/42"
            // give "host/designs/42", and the button is shown.
            if (design != null && !string.IsNullOrWhiteSpace(design.LandingPageHost) && !string.IsNullOrWhiteSpace(design.LandingPageURL))
            {
                CurrentDesignURL = design.LandingPageHost + "/" + design.LandingPageURL;
                ViewOnlineButton.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                CurrentDesignURL = null;
                ViewOnlineButton.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
