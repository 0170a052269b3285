/*
 * Declares the WPF application class, whose constructor here runs no setup.
 */
using System.Windows;

namespace DesktopWebUiV2 {
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        public App() {
        }
    }
}
