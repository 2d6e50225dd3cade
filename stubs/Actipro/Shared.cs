// Stand-in for the Actipro WPF Shared library: ObservableObjectBase, EnumerableView<T>,
// StringPropertyChangedRoutedEventArgs and the IsEffectivelyZero extension.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ActiproSoftware.Windows
{
    public abstract class ObservableObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class StringPropertyChangedRoutedEventArgs : EventArgs
    {
        public StringPropertyChangedRoutedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }
    }

    /// <summary>
    /// A live view over a source collection: the items the filter returns true for are left out,
    /// the rest are kept in source order or by SortComparison. A change of the source, of the sort,
    /// or of one item's filter result (Reevaluate) raises a Reset when the view's items change.
    /// </summary>
    public class EnumerableView<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly IEnumerable<T> source;
        private readonly Predicate<T> filter;
        private Comparison<T> sortComparison;
        private List<T> items;

        public EnumerableView(IEnumerable<T> source, Predicate<T> filter)
        {
            this.source = source;
            this.filter = filter;
            var notifying = source as INotifyCollectionChanged;
            if (notifying != null)
            {
                notifying.CollectionChanged += (s, e) => Refresh();
            }
            items = Compute();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>The order of the view; null keeps the source's order.</summary>
        public Comparison<T> SortComparison
        {
            get { return sortComparison; }
            set
            {
                sortComparison = value;
                Refresh();
            }
        }

        /// <summary>Tests one item against the filter again, after a change of the item.</summary>
        public void Reevaluate(T item)
        {
            Refresh();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Refresh()
        {
            List<T> now = Compute();
            if (now.SequenceEqual(items))
            {
                return;
            }
            items = now;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private List<T> Compute()
        {
            List<T> list = source.Where(x => filter == null || !filter(x)).ToList();
            if (sortComparison != null)
            {
                // A stable sort, so equal items keep their source order.
                list = list.Select((x, i) => new KeyValuePair<int, T>(i, x))
                    .OrderBy(x => x, Comparer<KeyValuePair<int, T>>.Create((a, b) =>
                    {
                        int order = sortComparison(a.Value, b.Value);
                        return order != 0 ? order : a.Key.CompareTo(b.Key);
                    }))
                    .Select(x => x.Value).ToList();
            }
            return list;
        }
    }
}

namespace ActiproSoftware.Windows.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>True when the value is within a rounding error of zero.</summary>
        public static bool IsEffectivelyZero(this double value)
        {
            return Math.Abs(value) < 1E-10;
        }
    }
}

namespace ActiproSoftware.Windows.Themes
{
    /// <summary>Registers a catalog of themes; the stand-in has no themes to register.</summary>
    public abstract class ThemeCatalogRegistrarBase<T>
    {
        public static void Register()
        {
        }
    }

    public class ThemesOfficeThemeCatalog
    {
    }

    public enum ThemeName
    {
        LunaBlue
    }

    /// <summary>Keeps the theme settings; the stand-in draws with the system theme.</summary>
    public static class ThemeManager
    {
        public static bool AreNativeThemesEnabled { get; set; }

        public static string CurrentTheme { get; set; }
    }
}
