// Stand-in for Prism 4: region adapters and their mappings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; private set; }

        /// <summary>Creates the region, names it, adapts it to the control and attaches its behaviours.</summary>
        public IRegion Initialize(object regionTarget, string regionName)
        {
            var target = regionTarget as T;
            if (target == null)
            {
                throw new InvalidOperationException("The adapter needs a " + typeof(T).Name + ".");
            }
            IRegion region = CreateRegion();
            region.Name = regionName;
            Adapt(region, target);
            AttachBehaviors(region, target);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        /// <summary>Attaches the default behaviours the factory holds.</summary>
        protected virtual void AttachBehaviors(IRegion region, T regionTarget)
        {
            foreach (string key in RegionBehaviorFactory)
            {
                if (!region.Behaviors.ContainsKey(key))
                {
                    region.Behaviors.Add(key, RegionBehaviorFactory.CreateFromKey(key));
                }
            }
        }

        protected abstract IRegion CreateRegion();
    }

    /// <summary>Finds the adapter for a control's type, or for its nearest base type that has one.</summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            mappings.Add(controlType, adapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (mappings.TryGetValue(type, out adapter))
                {
                    return adapter;
                }
            }
            throw new KeyNotFoundException("No region adapter for " + controlType.Name + ".");
        }
    }

    /// <summary>A region that keeps at most one view active: activating one deactivates the others.</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (object active in ActiveViews.ToArray())
            {
                if (active != view)
                {
                    Deactivate(active);
                }
            }
            base.Activate(view);
        }
    }

    /// <summary>Shows the region's active view as the content of a ContentControl; the first view added becomes active.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                object first = region.Views.FirstOrDefault();
                if (first != null && !region.ActiveViews.Any())
                {
                    region.Activate(first);
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }

    /// <summary>Finds a view of the region by the name it was added with, and activates it.</summary>
    public class RegionNavigationService : IRegionNavigationService
    {
        public IRegion Region { get; set; }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            object view = Region.GetView(target.OriginalString);
            if (view != null)
            {
                Region.Activate(view);
            }
            navigationCallback(new NavigationResult(target, view != null));
        }
    }
}
