using System.Collections.Generic;
using System.ComponentModel;

namespace DesktopWebUiV2
{
    /// <summary>
    /// One entry of the designs list; the full design is fetched with GetDetailedDesign.
    /// </summary>
    public class DesignEntity
    {
        public string DesignID { get; set; }
        public string LatestRevisionID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// One revision of a design with its landing page and content.
    /// </summary>
    public class DesignDTO
    {
        public string DesignID { get; set; }
        public string RevisionID { get; set; }
        public string LandingPageHost { get; set; }
        public string LandingPageURL { get; set; }
        public Design Design { get; set; }
    }

    public class Design
    {
        public string Name { get; set; }
        public List<DesignInstance> Instances { get; set; }
        public List<DesignWire> Wires { get; set; }

        public Design()
        {
            Instances = new List<DesignInstance>();
            Wires = new List<DesignWire>();
        }
    }

    /// <summary>
    /// A placed component; Orientation and Mirror hold the web values of
    /// SVWebComponentOrientation and SVWebComponentMirror.
    /// </summary>
    public class DesignInstance
    {
        public string ComponentId { get; set; }
        public string Library { get; set; }
        public string InstanceName { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Orientation { get; set; }
        public int Mirror { get; set; }
        public List<InstanceProperty> Properties { get; set; }

        public DesignInstance()
        {
            Properties = new List<InstanceProperty>();
        }
    }

    /// <summary>
    /// Lower-case names match the JSON fields of a design's instance properties.
    /// </summary>
    public class InstanceProperty
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class DesignPoint
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// A wire end on a component pin, or, with no InstanceName, a free point.
    /// </summary>
    public class WireEnd : DesignPoint
    {
        public string InstanceName { get; set; }
        public string PinName { get; set; }
    }

    public class DesignWire
    {
        public string NetName { get; set; }
        public BusType BusType { get; set; }
        public WireEnd Start { get; set; }
        public WireEnd End { get; set; }
        public List<DesignPoint> Points { get; set; }

        public DesignWire()
        {
            Points = new List<DesignPoint>();
        }
    }

    /// <summary>
    /// A designs list entry with its full design once loaded; changes notify the list.
    /// </summary>
    public class DesignEntityAndDTO : INotifyPropertyChanged
    {
        private DesignEntity _designEntity;
        private DesignDTO _designDTO;
        private bool _loadVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public DesignEntity designEntity
        {
            get { return _designEntity; }
            set { _designEntity = value; OnPropertyChanged("designEntity"); }
        }

        public DesignDTO designDTO
        {
            get { return _designDTO; }
            set { _designDTO = value; OnPropertyChanged("designDTO"); }
        }

        public bool loadVisible
        {
            get { return _loadVisible; }
            set { _loadVisible = value; OnPropertyChanged("loadVisible"); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
