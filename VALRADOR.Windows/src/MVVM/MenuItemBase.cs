using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace VALRADOR.Windows.MVVM
{
  /// <summary>Base of every entry in a menu tree: its path from the root, its place and its group.</summary>
  public abstract class MenuItemBase : INotifyPropertyChanged
  {
    #region Fields

    private string path;
    private int sortIndex;
    private MenuGroupDescription group;

    #endregion Fields

    #region Constructors

    /// <summary>Default constructor.</summary>
    protected MenuItemBase()
    {
    }

    /// <summary>Constructor, with actual path from root.</summary>
    /// <param name="path">Menu texts from the root, separated by '/'.</param>
    protected MenuItemBase(string path)
    {
      this.path = path;
    }

    #endregion Constructors

    #region Properties

    /// <summary>Menu texts from the root, separated by '/'; where MainMenuService.RegisterMenu places the item.</summary>
    public string Path
    {
      get { return path; }
      set
      {
        if (path != value)
        {
          path = value;
          RaisePropertyChanged(() => Path);
        }
      }
    }

    /// <summary>Position of the item within its group.</summary>
    public int SortIndex
    {
      get { return sortIndex; }
      set
      {
        if (sortIndex != value)
        {
          sortIndex = value;
          RaisePropertyChanged(() => SortIndex);
        }
      }
    }

    /// <summary>Group the item is shown in; groups are ordered by their own SortIndex.</summary>
    public MenuGroupDescription Group
    {
      get { return group; }
      set
      {
        if (group != value)
        {
          group = value;
          RaisePropertyChanged(() => Group);
        }
      }
    }

    #endregion Properties

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Raises PropertyChanged with the name of the property in <c>() => Property</c>.</summary>
    protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
    {
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(((MemberExpression)propertyExpression.Body).Member.Name));
      }
    }
  }
}
