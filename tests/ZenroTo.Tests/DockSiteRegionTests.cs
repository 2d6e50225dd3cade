/*
 * Checks DockSiteRegion's view bookkeeping: adding views with or without a name, rejecting a
 * repeated view or a reused name, activating and deactivating with one collection change per call,
 * ignoring removal of an unknown view, refusing a new Name once one is set, and ordering Views and
 * ActiveViews by SortComparison once it is assigned.
 */
using System;
using System.Linq;
using ActiproSoftware.Products.Docking.Interop.Prism;
using ActiproSoftware.Windows.Prism.Regions;
using Xunit;

namespace ZenroTo.Tests {
    public class DockSiteRegionTests {
        [Fact]
        public void RegionAddsActivatesAndRemovesViews() {
            var region = new DockSiteRegion { Name = "MainRegion" };
            object first = "first", second = "second";
            region.Add(first);
            region.Add(second, "two");
            Assert.Equal(new[] { first, second }, region.Views);
            Assert.Same(second, region.GetView("two"));
            // Adding the same view twice throws with the resource string message.
            var twice = Assert.Throws<InvalidOperationException>(() => region.Add(first));
            Assert.Equal(SR.GetString(SRName.ExRegionViewAlreadyExists), twice.Message);
            // Reusing a name throws with the name quoted in the message.
            var sameName = Assert.Throws<InvalidOperationException>(() => region.Add("third", "two"));
            Assert.Contains("'two'", sameName.Message);

            int activeChanges = 0;
            region.ActiveViews.CollectionChanged += (s, e) => activeChanges++;
            region.Activate(second);
            Assert.Equal(new[] { second }, region.ActiveViews);
            region.Deactivate(second);
            Assert.Empty(region.ActiveViews);
            // One change for the activation and one for the deactivation.
            Assert.Equal(2, activeChanges);
            // Only views already in the region can be activated.
            Assert.Throws<ArgumentException>(() => region.Activate("missing"));

            region.Remove(first);
            // Removing a view the region does not hold is ignored.
            region.Remove("missing");
            Assert.Equal(new[] { second }, region.Views);
            Assert.Throws<InvalidOperationException>(() => region.Name = "Other");
        }

        [Fact]
        public void ViewsFollowTheRegionsSortComparison() {
            var region = new DockSiteRegion();
            foreach (string view in new[] { "b", "c", "a" }) {
                region.Add(view);
            }
            // With no SortComparison, views keep the order they were added in.
            Assert.Equal(new object[] { "b", "c", "a" }, region.Views);
            region.SortComparison = (x, y) => string.CompareOrdinal((string)x, (string)y);
            // Assigning SortComparison reorders the views already present.
            Assert.Equal(new object[] { "a", "b", "c" }, region.Views);
            region.Activate("c");
            region.Activate("a");
            // Active views follow the same order, not the order they were activated in.
            Assert.Equal(new object[] { "a", "c" }, region.ActiveViews.ToArray());
        }
    }
}
