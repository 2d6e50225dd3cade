// Stand-in for Prism 4: the plain region (used for the ContentControl region), its views
// collections, the region collection and the region manager with its attached properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public class Region : IRegion
    {
        private readonly ObservableCollection<ItemMetadata> items = new ObservableCollection<ItemMetadata>();
        private readonly ViewsCollection views;
        private readonly ViewsCollection activeViews;
        private IRegionBehaviorCollection behaviors;
        private IRegionNavigationService navigationService;
        private object context;
        private string name;
        private Comparison<object> sortComparison = DefaultSortComparison;

        public Region()
        {
            views = new ViewsCollection(items, x => true, this);
            activeViews = new ViewsCollection(items, x => x.IsActive, this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IViewsCollection Views
        {
            get { return views; }
        }

        public IViewsCollection ActiveViews
        {
            get { return activeViews; }
        }

        public object Context
        {
            get { return context; }
            set
            {
                context = value;
                OnPropertyChanged("Context");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != null && name != value)
                {
                    throw new InvalidOperationException("A region's name cannot be changed.");
                }
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public Comparison<object> SortComparison
        {
            get { return sortComparison; }
            set
            {
                sortComparison = value;
                views.Refresh();
                activeViews.Refresh();
                OnPropertyChanged("SortComparison");
            }
        }

        public IRegionManager RegionManager { get; set; }

        public IRegionBehaviorCollection Behaviors
        {
            get { return behaviors ?? (behaviors = new RegionBehaviorCollection(this)); }
        }

        public IRegionNavigationService NavigationService
        {
            get
            {
                if (navigationService == null)
                {
                    navigationService = ServiceLocator.Current.GetInstance<IRegionNavigationService>();
                    navigationService.Region = this;
                }
                return navigationService;
            }
            set { navigationService = value; }
        }

        /// <summary>Keeps the order in which views were added.</summary>
        public static int DefaultSortComparison(object x, object y)
        {
            // Every pair compares equal here, where Prism 4 orders views by their ViewSortHint
            // attribute.
            return 0;
        }

        public IRegionManager Add(object view)
        {
            return Add(view, null, false);
        }

        public IRegionManager Add(object view, string viewName)
        {
            return Add(view, viewName, false);
        }

        public virtual IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            if (items.Any(x => x.Item == view))
            {
                throw new InvalidOperationException("The view is already in the region.");
            }
            if (!string.IsNullOrEmpty(viewName) && items.Any(x => x.Name == viewName))
            {
                throw new InvalidOperationException("A view named " + viewName + " is already in the region.");
            }
            IRegionManager manager = createRegionManagerScope ? RegionManager.CreateRegionManager() : RegionManager;
            var dependencyObject = view as DependencyObject;
            if (dependencyObject != null)
            {
                Regions.RegionManager.SetRegionManager(dependencyObject, manager);
            }
            var metadata = new ItemMetadata(view) { Name = viewName };
            metadata.MetadataChanged += (s, e) => activeViews.Refresh();
            items.Add(metadata);
            return manager;
        }

        public void Remove(object view)
        {
            ItemMetadata metadata = items.FirstOrDefault(x => x.Item == view);
            if (metadata == null)
            {
                throw new ArgumentException("The view is not in the region.", "view");
            }
            items.Remove(metadata);
            var dependencyObject = view as DependencyObject;
            if (dependencyObject != null && Regions.RegionManager.GetRegionManager(dependencyObject) == RegionManager)
            {
                dependencyObject.ClearValue(Regions.RegionManager.RegionManagerProperty);
            }
        }

        public virtual void Activate(object view)
        {
            Metadata(view).IsActive = true;
        }

        public void Deactivate(object view)
        {
            Metadata(view).IsActive = false;
        }

        public object GetView(string viewName)
        {
            // Here a null name matches the first view that was added without a name; Prism 4's
            // GetView throws ArgumentException for a null or empty name.
            ItemMetadata metadata = items.FirstOrDefault(x => x.Name == viewName);
            return metadata == null ? null : metadata.Item;
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            NavigationService.RequestNavigate(target, navigationCallback);
        }

        private ItemMetadata Metadata(object view)
        {
            ItemMetadata metadata = items.FirstOrDefault(x => x.Item == view);
            if (metadata == null)
            {
                throw new ArgumentException("The view is not in the region.", "view");
            }
            return metadata;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>The views whose metadata pass a filter, sorted by the region's SortComparison.</summary>
        private class ViewsCollection : IViewsCollection
        {
            private readonly ObservableCollection<ItemMetadata> source;
            private readonly Func<ItemMetadata, bool> filter;
            private readonly Region region;

            public ViewsCollection(ObservableCollection<ItemMetadata> source, Func<ItemMetadata, bool> filter, Region region)
            {
                this.source = source;
                this.filter = filter;
                this.region = region;
                source.CollectionChanged += (s, e) => Refresh();
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public bool Contains(object value)
            {
                return this.Contains<object>(value);
            }

            public IEnumerator<object> GetEnumerator()
            {
                List<object> list = source.Where(filter).Select(x => x.Item).ToList();
                list.Sort(region.SortComparison);
                return list.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Refresh()
            {
                // Only Reset notifications are raised, one for every change to the region's items.
                // Prism 4's views collections instead raise Add and Remove with the changed views.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager manager;
        private readonly List<IRegion> regions = new List<IRegion>();

        public RegionCollection(IRegionManager manager)
        {
            this.manager = manager;
        }

        public IRegion this[string regionName]
        {
            get
            {
                IRegion region = regions.FirstOrDefault(x => x.Name == regionName);
                if (region == null)
                {
                    throw new KeyNotFoundException("No region named " + regionName + ".");
                }
                return region;
            }
        }

        public void Add(IRegion region)
        {
            // A region with a null name is accepted here; Prism 4's RegionCollection throws
            // InvalidOperationException for it.
            if (ContainsRegionWithName(region.Name))
            {
                throw new ArgumentException("A region named " + region.Name + " already exists.");
            }
            regions.Add(region);
            region.RegionManager = manager;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return regions.Any(x => x.Name == regionName);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return regions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Holds the named regions. Setting the attached RegionName on a control marks it as a region
    /// host; UpdateRegions (called by the bootstrapper once the shell has its region manager)
    /// creates the region through the adapter mapped to the control's type and adds it to the
    /// region manager found on the control or its parents.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        /// <summary>
        /// Marked hosts are kept in a static list, and their regions are created only when
        /// UpdateRegions runs. Prism 4 also creates a host's region when the control loads, through
        /// a delayed region creation behaviour.
        /// </summary>
        private static readonly List<DependencyObject> pendingHosts = new List<DependencyObject>();

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; private set; }

        public IRegionManager CreateRegionManager()
        {
            return new RegionManager();
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        /// <summary>Creates the regions of every marked control that now has a region manager above it.</summary>
        public static void UpdateRegions()
        {
            foreach (DependencyObject host in pendingHosts.ToArray())
            {
                IRegionManager manager = FindRegionManager(host);
                if (manager == null)
                {
                    continue;
                }
                pendingHosts.Remove(host);
                IRegionAdapter adapter = ServiceLocator.Current.GetInstance<RegionAdapterMappings>().GetMapping(host.GetType());
                manager.Regions.Add(adapter.Initialize(host, GetRegionName(host)));
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && !pendingHosts.Contains(d))
            {
                pendingHosts.Add(d);
            }
        }

        private static IRegionManager FindRegionManager(DependencyObject host)
        {
            for (DependencyObject current = host; current != null; current = Parent(current))
            {
                IRegionManager manager = GetRegionManager(current);
                if (manager != null)
                {
                    return manager;
                }
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject child)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(child);
            if (parent == null && (child is Visual || child is System.Windows.Media.Media3D.Visual3D))
            {
                parent = VisualTreeHelper.GetParent(child);
            }
            return parent;
        }
    }
}
