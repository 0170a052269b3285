/*
 * Loads the components of three libraries and all designs from the web service on a background
 * worker, then fills two collection views that the window binds to. Each view filters its items
 * through Matches against the search text, and the components view is also sorted by SortHeader.
 * Setting SearchText refreshes both views and setting SortHeader resorts the components; each
 * raises PropertyChanged afterwards. After loading, the downloaded components may also be written
 * to the local library lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace DesktopWebUiV2
{
    /// <summary>
    /// The main window's data: the components of the three libraries, flattened by category, and
    /// the designs, both filtered by the search text; components are sorted by SortHeader.
    /// </summary>
    public class ComponentViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Requests go out in this order, one per library; a library that gives null is logged and
        /// skipped, and the others still load.
        /// </summary>
        private static readonly string[] Libraries = { ComponentVhdl.SVWebLibName, ComponentVhdl.PartnerLibName, ComponentVhdl.UserLibName };

        private SortPossibility _sortHeader;
        private string _searchText;

        public event PropertyChangedEventHandler PropertyChanged;

        public CollectionViewSource AllItems { get; private set; }

        public CollectionViewSource AllDesigns { get; private set; }

        /// <summary>
        /// Set when new library versions were installed, so the library lists are written again.
        /// </summary>
        public bool LibsUpdated { get; set; }

        public SortPossibility SortHeader
        {
            get { return _sortHeader; }
            set
            {
                // The new header is stored before Sort runs, because Sort reads the field rather
                // than the property.
                _sortHeader = value;
                Sort();
                OnPropertyChanged("SortHeader");
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                // Refresh runs the filter again over every item; one search text filters both
                // lists.
                AllItems.View.Refresh();
                AllDesigns.View.Refresh();
                OnPropertyChanged("SearchText");
            }
        }

        public ComponentViewModel()
        {
            // Items are the pairs that Utilities.FlattenCategories yields, so the filter and the
            // sort paths reach the component through Value.
            AllItems = new CollectionViewSource { Source = new ObservableCollection<KeyValuePair<string, ComponentVhdl>>() };
            AllItems.Filter += (sender, e) =>
            {
                var component = ((KeyValuePair<string, ComponentVhdl>)e.Item).Value;
                // A component is kept when its name or its title contains the search text.
                e.Accepted = Matches(component.Name) || Matches(component.Title);
            };
            AllDesigns = new CollectionViewSource { Source = new ObservableCollection<DesignEntityAndDTO>() };
            AllDesigns.Filter += (sender, e) => e.Accepted = Matches(((DesignEntityAndDTO)e.Item).designEntity.Name);
            // Sort runs before Load, so the default SortPossibility is in place before any item
            // arrives.
            Sort();
            Load();
        }

        private bool Matches(string text)
        {
            // Blank or whitespace-only search text accepts everything; otherwise the trimmed text
            // is matched case-insensitively anywhere in the text, and null text never matches. For
            // example, a search of " res " matches "Resistor".
            return string.IsNullOrWhiteSpace(_searchText) || (text != null && text.IndexOf(_searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void Sort()
        {
            AllItems.SortDescriptions.Clear();
            // LAST_MODIFIED shows the newest first; A_TO_Z sorts names ascending, and any other
            // header sorts them descending.
            if (_sortHeader == SortPossibility.LAST_MODIFIED)
                AllItems.SortDescriptions.Add(new SortDescription("Value.DateModified", ListSortDirection.Descending));
            else
                AllItems.SortDescriptions.Add(new SortDescription("Value.Name", _sortHeader == SortPossibility.A_TO_Z ? ListSortDirection.Ascending : ListSortDirection.Descending));
        }

        /// <summary>
        /// Requests run in the background; the lists are filled when they are done.
        /// </summary>
        private void Load()
        {
            // Both handlers capture these locals. DoWork fills them off the UI thread, and
            // RunWorkerCompleted reads them on the context that called RunWorkerAsync, so the
            // bound collections are only changed there when the view model is built on the UI
            // thread.
            var components = new List<ComponentVhdl>();
            List<DesignEntity> designs = null;

            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var api = new SystemVisionApi(Properties.Settings.Default.auth0AccessToken);
                foreach (var library in Libraries)
                {
                    var libraryComponents = api.GetAllComponents(library);
                    if (libraryComponents == null)
                        Utilities.AppendLog(Utilities.LogErrorText + "Could not load the components of " + library);
                    else
                        components.AddRange(libraryComponents);
                }

                designs = api.GetAllDesigns();
                if (designs == null)
                    Utilities.AppendLog(Utilities.LogErrorText + "Could not load the designs");
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // A failed DoWork is logged and everything collected before the failure is still
                // shown; designs may then still be null, and null is treated as an empty list.
                if (e.Error != null)
                    Utilities.AppendLog(Utilities.LogExceptionText + e.Error.Message);

                var items = (ObservableCollection<KeyValuePair<string, ComponentVhdl>>)AllItems.Source;
                foreach (var pair in Utilities.FlattenCategories(components))
                    items.Add(pair);

                var designItems = (ObservableCollection<DesignEntityAndDTO>)AllDesigns.Source;
                foreach (var design in designs ?? new List<DesignEntity>())
                    designItems.Add(new DesignEntityAndDTO { designEntity = design });

                WriteLibraryLists(components);
            };
            worker.RunWorkerAsync();
        }

        private void WriteLibraryLists(List<ComponentVhdl> components)
        {
            var updater = new LibUpdater();
            try
            {
                // The lists are written only when at least one component arrived, and only if new
                // library versions were installed or the TSV files are absent, so an empty result
                // never overwrites them.
                if (components.Count > 0 && (LibsUpdated || !updater.TSVFilesExist()))
                    updater.WriteTSVFile(components);
            }
            catch (Exception e)
            {
                // The error is logged rather than thrown, so it cannot escape the completion
                // handler.
                Utilities.AppendLog(Utilities.LogExceptionText + "Could not write the library lists: " + e.Message);
            }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
