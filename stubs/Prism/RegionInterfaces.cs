// Stand-in for Prism 4: the region interfaces and item metadata.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

[assembly: System.Windows.Markup.XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager CreateRegionManager();
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool ContainsRegionWithName(string regionName);
    }

    public interface INavigateAsync
    {
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);
    }

    public interface IRegion : INavigateAsync, INotifyPropertyChanged
    {
        IViewsCollection Views { get; }
        IViewsCollection ActiveViews { get; }
        object Context { get; set; }
        string Name { get; set; }
        Comparison<object> SortComparison { get; set; }
        IRegionManager RegionManager { get; set; }
        IRegionBehaviorCollection Behaviors { get; }
        IRegionNavigationService NavigationService { get; set; }

        IRegionManager Add(object view);
        IRegionManager Add(object view, string viewName);
        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);
        void Remove(object view);
        void Activate(object view);
        void Deactivate(object view);
        object GetView(string viewName);
    }

    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegionNavigationService : INavigateAsync
    {
        IRegion Region { get; set; }
    }

    public class NavigationResult
    {
        public NavigationResult(Uri target, bool? result)
        {
            Target = target;
            Result = result;
        }

        public Uri Target { get; private set; }

        /// <summary>True when the view was found and activated.</summary>
        public bool? Result { get; private set; }
    }

    /// <summary>A view in a region, with its name and whether it is active.</summary>
    public class ItemMetadata
    {
        private string name;
        private bool isActive;

        /// <summary>
        /// A null item is accepted here; Prism's ItemMetadata throws ArgumentNullException.
        /// </summary>
        public ItemMetadata(object item)
        {
            Item = item;
        }

        public event EventHandler MetadataChanged;

        public object Item { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    MetadataChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    MetadataChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        IRegionBehavior CreateFromKey(string key);
    }
}
