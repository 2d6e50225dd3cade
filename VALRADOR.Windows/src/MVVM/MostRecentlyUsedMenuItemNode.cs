namespace VALRADOR.Windows.MVVM
{
  /// <summary>MenuItemNode with support for MRU list.</summary>
  public class MostRecentlyUsedMenuItemNode : MenuItemNode
  {
    #region Constructors

    /// <summary>Default constructor.</summary>
    public MostRecentlyUsedMenuItemNode()
    {
    }

    /// <summary>Constructor.</summary>
    /// <param name="path">Path, either a display header, or a path through the menu hierarchy (with BackSlash characters).</param>
    public MostRecentlyUsedMenuItemNode(string path)
      : base(path)
    {
    }

    /// <summary>Constructor.</summary>
    /// <param name="path">Path the node.</param>
    /// <param name="filename">Filename of recent item.</param>
    public MostRecentlyUsedMenuItemNode(string path, string filename)
      : base(path)
    {
      // Filename is kept apart from the path, which is what the menu shows.
      Filename = filename;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Settable after construction; the other constructors leave it null.
    /// </summary>
    public string Filename { get; set; }

    #endregion Properties
  }
}
