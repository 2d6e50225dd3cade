/*
 * Checks menu model pieces: RegisterMenu placing items under a path of menu texts, creating a
 * missing submenu once and reusing it; MostRecentlyUsedItems keeping a capped, newest-first list
 * that ignores case and persists in settings; MenuGroupDescription ordering by SortIndex; and
 * RemoveSeparators. MemorySettings is an in-memory SettingsBase so persistence can be checked
 * without a configuration file.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using VALRADOR.Windows.MVVM;
using VALRADOR.Windows.Utils;
using Xunit;

namespace ZenroTo.Tests {
    public class MenuModelTests {
        [Fact]
        public void RegisterMenuFindsOrCreatesSubmenusByText() {
            var service = new MainMenuService();
            var file = new MenuItemNode { Text = "_File" };
            service.AddTopLevelMenu(file);
            // "_File" matches the top-level menu's text, and "Recent" is created from the path
            // segment.
            var first = new MenuItemNode("_File/Recent") { Text = "a" };
            var second = new MenuItemNode("_File/Recent") { Text = "b" };
            service.RegisterMenu(first);
            service.RegisterMenu(second);
            Assert.Same(file, service.GetMenuRoot().Menus.Single());
            var recent = (MenuItemNode)file.Children.Single();
            Assert.Equal("Recent", recent.Text);
            // Both items share the one Recent submenu, in the order registered.
            Assert.Equal(new MenuItemBase[] { first, second }, recent.Children);
        }

        [Fact]
        public void MostRecentlyUsedItemsKeepsNewestFirstWithinTheCapAndPersists() {
            var settings = new MemorySettings();
            var items = new MostRecentlyUsedItems(3, settings, "Recent");
            foreach (string name in new[] { "a", "b", "c", "d" }) {
                items.Add(name);
            }
            // With a cap of 3, the oldest entry, "a", drops off.
            Assert.Equal(new[] { "d", "c", "b" }, items.ItemsEnumerable());
            items.Add("B");
            // "B" matches "b" ignoring case, so the entry moves to the front, keeping its spelling
            // "b".
            Assert.Equal(new[] { "b", "d", "c" }, items.ItemsEnumerable());
            items.Remove("D");
            // A new instance over the same settings and key reads back the saved list.
            Assert.Equal(new[] { "b", "c" }, new MostRecentlyUsedItems(3, settings, "Recent").ItemsEnumerable());
        }

        [Fact]
        public void MenuGroupsSortByIndexAndSeparatorsCanBeRemoved() {
            var early = new MenuGroupDescription { Name = "z", SortIndex = 1 };
            var late = new MenuGroupDescription { Name = "a", SortIndex = 2 };
            // Ordering follows SortIndex, not Name: "z" with index 1 comes before "a" with index
            // 2.
            Assert.True(early.CompareTo(late) < 0);
            Assert.True(late.CompareTo((object)early) > 0);
            var node = new MenuItemNode();
            node.Children.Add(new MenuSeparator());
            node.Children.Add(new MenuItemNode { Text = "x" });
            node.Children.Add(new MenuSeparator());
            // Both separators go, leaving only the item.
            node.Children.RemoveSeparators();
            Assert.Equal("x", ((MenuItemNode)node.Children.Single()).Text);
        }

        private class MemorySettings : SettingsBase {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public override object this[string propertyName] {
                // A key never set reads as null.
                get { return values.TryGetValue(propertyName, out object value) ? value : null; }
                set { values[propertyName] = value; }
            }

            public override void Save() {
                // The values stay in memory.
            }
        }
    }
}
