using System.Windows.Controls;

namespace DesktopWebUiV2
{
    /// <summary>
    /// Shows the component set as its DataContext: title, image, name, description, author,
    /// library and datasheet template.
    /// </summary>
    public partial class ComponentInformationDisplay : UserControl
    {
        public ComponentInformationDisplay()
        {
            InitializeComponent();
        }
    }
}
