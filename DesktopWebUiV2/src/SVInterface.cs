/*
 * Holds command-line switches for the Windows Script Host, each ending with a space so they can be
 * concatenated. standardArguments combines //NoLogo and //B, suppressing the banner and running in
 * batch mode.
 */
using Auth0.OidcClient;
using IdentityModel.OidcClient;
using System.Windows;
using System.IO.Compression;

using Newtonsoft.Json;
using System.Windows.Controls;

namespace DesktopWebUiV2
{
    internal class SVInterface
    {
        protected const string standardArguments = "//NoLogo //B ";
        protected const string WSCRIPT_BATCH_MODE = "//B ";
        protected const string WSCRIPT_DEBUG_ON_ERROR = "//D ";
        protected const string WSCRIPT_ENGINE = "//E ";
        protected const string WSCRIPT_INTERACTIVE = "//I ";
        protected const string WSCRIPT_LOGO = "//Logo ";
        protected const string WSCRIPT_NOLOGO = "//NoLogo ";
        protected const string WSCRIPT_TIMEOUT = "//T ";
        protected const string WSCRIPT_START_IN_DEBUGGER = "//X ";
    }
}
