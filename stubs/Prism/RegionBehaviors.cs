// Stand-in for Prism 4: region behaviours, their collection and factory, and the behaviour that
// tells IActiveAware views (and their data contexts) when the region activates them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion region;
        private readonly Dictionary<string, IRegionBehavior> behaviors = new Dictionary<string, IRegionBehavior>();

        public RegionBehaviorCollection(IRegion region)
        {
            this.region = region;
        }

        /// <summary>Gives the behaviour its region and attaches it.</summary>
        public void Add(string key, IRegionBehavior regionBehavior)
        {
            behaviors.Add(key, regionBehavior);
            regionBehavior.Region = region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key)
        {
            return behaviors.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator()
        {
            return behaviors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The behaviours every region gets, by key.</summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!types.ContainsKey(behaviorKey))
            {
                types.Add(behaviorKey, behaviorType);
            }
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            // Behaviours are built with Activator.CreateInstance, so each needs a public
            // parameterless constructor; Prism 4's factory resolves them through the service
            // locator.
            return (IRegionBehavior)Activator.CreateInstance(types[key]);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return types.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Microsoft.Practices.Prism.Regions.Behaviors
{
    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach()
        {
            // No check is made that Region is set; Prism 4's RegionBehavior throws
            // InvalidOperationException when it is attached without a region.
            OnAttach();
        }

        protected abstract void OnAttach();
    }

    public interface IHostAwareRegionBehavior : IRegionBehavior
    {
        DependencyObject HostControl { get; set; }
    }

    /// <summary>
    /// Sets IsActive on the IActiveAware views of the region, and on their data contexts, as the
    /// views enter and leave the region's ActiveViews.
    /// </summary>
    public class RegionActiveAwareBehavior : RegionBehavior
    {
        public const string BehaviorKey = "ActiveAware";

        private readonly List<object> active = new List<object>();

        protected override void OnAttach()
        {
            Region.ActiveViews.CollectionChanged += (s, e) => Synchronize();
            Synchronize();
        }

        private void Synchronize()
        {
            object[] now = Region.ActiveViews.ToArray();
            foreach (object view in active.Except(now).ToArray())
            {
                active.Remove(view);
                SetIsActive(view, false);
            }
            foreach (object view in now.Except(active).ToArray())
            {
                active.Add(view);
                SetIsActive(view, true);
            }
        }

        private static void SetIsActive(object view, bool isActive)
        {
            var activeAware = view as IActiveAware;
            if (activeAware != null)
            {
                activeAware.IsActive = isActive;
            }
            var element = view as FrameworkElement;
            var context = element == null ? null : element.DataContext as IActiveAware;
            if (context != null && context != activeAware)
            {
                context.IsActive = isActive;
            }
        }
    }
}
