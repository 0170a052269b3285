/*
 * Plain data classes exchanged with the SystemVision service. SystemVisionApi fills ComponentVhdl
 * lists from responses and posts ComponentReference lists, and Utilities reads component
 * categories and Category JSON. ComponentVhdl carries a component's metadata, pins, properties,
 * revisions and library dependencies. CompCategory and CompSubcategory form a tree of grouping
 * nodes. The only behaviour is ComponentVhdl's constructor, which creates empty lists, and
 * CompCategory's helpers that build or reshape the "My Components" node.
 */
using System;
using System.Collections.Generic;

namespace DesktopWebUiV2
{
    

    public class ComponentVhdl
    {
        /// <summary>
        /// Library names; CompCategory uses UserLibName as the Library of each "My Components" node
        /// it builds.
        /// </summary>
        public const string SVWebLibName = "SVWebLib";
        public const string UserLibName = "UserLib";
        public const string PartnerLibName = "PartnerLib";

        public string Name { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
        public string DescriptionToolTip { get; set; }

        public string Tags { get; set; }

        public string PartNumber { get; set; }

        public string Prefix { get; set; }

        public string Src { get; set; }

        public string Img { get; set; }

        public string Lib { get; set; }

        public string Url { get; set; }

        public bool ShowComponent { get; set; }

        public string Comments { get; set; }

        public string BaseName { get; set; }

        public string Author { get; set; }

        public bool IsOwner { get; set; }

        public int Status { get; set; }

        public int Visibility { get; set; }

        public string DateModified { get; set; }

        public string CreationDate { get; set; }

        public string ComponentId { get; set; }
        /// <summary>
        /// Lowercase alias over the same storage as ComponentId, so reading or writing either name
        /// reaches the same value.
        /// </summary>
        public string id { get { return ComponentId; } set { ComponentId = value; } }

        public int Cx { get; set; }

        public int Cy { get; set; }

        public int ModelType { get; set; }

        public List<Architecture> Architectures { get; set; }

        public List<Property> Properties { get; set; }

        public List<Pin> Pins { get; set; }

        public List<string> Categories { get; set; }

        /// <summary>
        /// Unlike the other lists, Subcategories is not created by the constructor and stays null
        /// until assigned.
        /// </summary>
        public List<List<string>> Subcategories { get; set; }

        public List<Revision> Revisions { get; set; }

        public List<RequiredLibrary> RequiredLibraries { get; set; }

        /// <summary>
        /// Every list but Subcategories starts empty, so Utilities.FlattenCategories can enumerate
        /// Categories on a freshly constructed component without a null check.
        /// </summary>
        public ComponentVhdl()
        {
            Properties = new List<Property>();
            Architectures = new List<Architecture>();
            Pins = new List<Pin>();
            Categories = new List<string>();
            Revisions = new List<Revision>();
            RequiredLibraries = new List<RequiredLibrary>();
        }
    }

    [Serializable]
    public class Architecture
    {

        public string Name { get; set; }

    }

    [Serializable]
    public class Revision
    {

        public string ComponentId { get; set; }

        public string Description { get; set; }

        public bool Critical { get; set; }

        public string Date { get; set; }
    }

    public class Category
    {
        public string Name { get; set; }

        public int Order { get; set; }

    }

    public class Property
    {

        public string Name { get; set; }

        public string Type { get; set; }

        public string Typical { get; set; }

        public string Minimum { get; set; }

        public string Maximum { get; set; }

        public DistType DistType { get; set; }

        public string Description { get; set; }

        public string Units { get; set; }

        public PropVisibility PropVisibility { get; set; }
    }

    [Serializable]
    public class Pin
    {

        public string Name { get; set; }

        public PinType Type { get; set; }

        public string SubType { get; set; }

        public PinMode Mode { get; set; }

        public string InitialValue { get; set; }

        public string Description { get; set; }

        public int Index { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public PinOrientation Orientation { get; set; }
    }
    [Serializable]
    public class RequiredLibrary
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Library { get; set; }
        public RequiredLibraryType Type { get; set; }
    }

    public class CategoryTable
    {
        public string Name { get; set; }

        public int Order { get; set; }
    }

    public class AllLibComponents
    {
        public IEnumerable<ComponentVhdl> SVWebComponents { get; set; }
        public IEnumerable<ComponentVhdl> PartnerComponents { get; set; }
        public IEnumerable<ComponentVhdl> UserComponents { get; set; }
    }

    /// <summary>
    /// Tree node whose Nodes holds its children, each itself a CompSubcategory, so the depth is not
    /// fixed.
    /// </summary>
    public class CompSubcategory
    {
        public string id { get; set; }
        public string Name { get; set; }
        public string Img { get; set; }
        public IEnumerable<CompSubcategory> Nodes { get; set; }
    }

    public class CompCategory : CompSubcategory
    {
        public const string MyComponents = "My Components";
        public string Library { get; set; }
        public string Owner { get; set; }
        public string Tooltip { get; set; }
        public bool? IsVendorGroup { get; set; }

        /// <summary>
        /// Rewrites this node in place, setting id to the "My Components" text and clearing Owner,
        /// and returns the same instance so the call can be chained. Library, Name and Nodes are
        /// left unchanged.
        /// </summary>
        public CompCategory PrepareMyComponents()
        {
            id = MyComponents;
            Owner = null;
            return this;
        }
        /// <summary>
        /// Builds a new "My Components" node with no owner and no children, using the same id that
        /// PrepareMyComponents assigns.
        /// </summary>
        public static CompCategory GetClientSideMyComponents()
        {
            return new CompCategory() { id = MyComponents, Library = ComponentVhdl.UserLibName, Name = MyComponents };
        }
        /// <summary>
        /// Unlike the client-side form, this node's id is the user's ID and it records that user as
        /// Owner, so defaults for two users get distinct ids.
        /// </summary>
        public static CompCategory GetDefaultMyComponents(string userID)
        {
            return new CompCategory() { id = userID, Library = ComponentVhdl.UserLibName, Name = MyComponents, Owner = userID };
        }
    }

    public class GroupIdAndLabel
    {
        public string id { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// Names one component by library and ComponentId; SystemVisionApi.GetComponents posts a list
    /// of these.
    /// </summary>
    public class ComponentReference
    {
        public string library { get; set; }
        public string ComponentId { get; set; }
    }
}
