using System.Windows;

namespace install
{
    public partial class App : Application
    {
    }
}
