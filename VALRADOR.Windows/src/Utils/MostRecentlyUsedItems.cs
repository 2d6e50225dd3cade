using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Collections.Specialized;

namespace VALRADOR.Windows.Utils
{
  /// <summary>Manage MRU items in a settings file.</summary>
  public class MostRecentlyUsedItems
  {
    #region Constructors

    /// <summary>Default constructor.</summary>
    /// <remarks>Does not persist values.</remarks>
    public MostRecentlyUsedItems()
      : this(8)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MostRecentlyUsedItems"/> class persisting to the settings provided. 
    /// </summary>
    /// <param name="maxItems">Maximum number of items to support.</param>
    /// <param name="settings">Settings bag.</param>
    /// <param name="key">Key on settings bag.</param>
    public MostRecentlyUsedItems(int maxItems, SettingsBase settings = null, string key = null)
    {
      itemList = new List<string>(maxItems);
      this.settings = settings;
      this.key = key;
      this.maxItems = maxItems;

      // Must run after the fields are set, because Restore reads settings, key and maxItems.
      Restore();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Add a new item to the list.
    /// </summary>
    /// <param name="item">Item to add.</param>
    /// <remarks>Will only add the item if not in the list (ignores case in comparison).  Moves the item up to top of list if present already.</remarks>
    public virtual void Add(string item)
    {
      // Matching ignores case; the entry keeps its stored spelling and only moves to the front, so
      // the count is unchanged and nothing needs trimming.
      if (itemList.Contains(item, StringComparer.OrdinalIgnoreCase))
      {
        var index = itemList.FindIndex(s => String.Compare(item, s, StringComparison.OrdinalIgnoreCase) == 0);
        var existingItem = itemList[index];
        itemList.RemoveAt(index);
        itemList.Insert(0, existingItem);
      }
      else
      {
        itemList.Insert(0, item);
        // The cap applies only to new items. With maxItems 8, a ninth distinct add drops the
        // oldest entry at the end.
        if (itemList.Count > maxItems)
        {
          itemList.RemoveAt(itemList.Count - 1);
        }
      }

      // Every change is saved straight away when a settings bag is in use.
      StoreItems();
    }

    /// <summary>
    /// Remove an item from the list.
    /// </summary>
    /// <param name="item">Item to remove, ignored if not in the list.</param>
    /// <remarks>Uses case-insenstive search for item.</remarks>
    public virtual void Remove(string item)
    {
      if (itemList.Contains(item, StringComparer.OrdinalIgnoreCase))
      {
        var index = itemList.FindIndex(s => String.Compare(item, s, StringComparison.OrdinalIgnoreCase) == 0);
        itemList.RemoveAt(index);
        StoreItems();
      }
    }

    /// <summary>
    /// Cast list to an enumerable for enumeration.
    /// </summary>
    /// <returns>Enumerable list.</returns>
    public virtual IEnumerable<string> ItemsEnumerable()
    {
      return itemList;
    }

    /// <summary>
    /// Number of item in list.
    /// </summary>
    public virtual int Count
    {
      get
      {
        return itemList.Count;
      }
    }

    #region Private Methods

    private void Restore()
    {
      // Without both a settings bag and a key, the list lives only in memory.
      if (settings == null || key == null)
      {
        return;
      }

      var items = (StringCollection)settings[key];
      if (items != null)
      {
        // A stored list longer than maxItems keeps only its first (most recent) entries. For
        // example, 10 stored with maxItems 8 keeps entries 0 to 7, then writes the shorter list
        // back.
        if (items.Count > maxItems)
        {
          itemList.Clear();
          itemList.Capacity = maxItems;
          for (var i = 0; i < maxItems; i++)
          {
            itemList.Insert(i, items[i]);
          }

          StoreItems();
        }
        else
        {
          // Replaces the list with a copy of the stored items, newest first.
          itemList = items.Cast<string>().ToList();
        }
      }
    }

    private void StoreItems()
    {
      if (settings == null || key == null)
      {
        return;
      }

      // A new StringCollection is assigned each time, so the settings value is replaced rather
      // than changed in place.
      var items = new StringCollection();
      items.AddRange(itemList.ToArray());
      settings[key] = items;
      settings.Save();
    }
    #endregion Private Methods

    #endregion Methods

    // Key on settings bag
    private readonly string key;

    // Maximum number of items to persist
    private readonly int maxItems;

    // Settings manager for persistance
    private readonly SettingsBase settings;

    // Actual items, most recent item first.
    private List<string> itemList;
  }
}
