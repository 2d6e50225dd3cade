/*
 * A menu entry holding display text, a command and an image URI, plus its child entries. Each
 * setter stores a new value and raises a change notification only when the value differs from the
 * stored one. ContentProperty makes nested XAML elements fill the child collection.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Markup;

namespace VALRADOR.Windows.MVVM
{

  /// <summary>Single item in a menu, plus the child items, if any.</summary>
  [ContentProperty("Children")]
  public class MenuItemNode : MenuItemBase
  {
    #region Fields

    private string text;
    private ICommand command;
    private Uri imageSource;

    #endregion Fields

    #region Constructors

    /// <summary>Default constructor.</summary>
    public MenuItemNode()
    {
      // Both constructors create the collection, and its setter is private, so Children is
      // non-null after construction.
      Children = new MenuItemNodeCollection();
    }

    /// <summary>Constructor, with actual path from root.</summary>
    /// <param name="path">Actual path from root.</param>
    public MenuItemNode(string path)
      : base(path)
    {
      Children = new MenuItemNodeCollection();
    }

    #endregion Constructors

    #region Properties

    /// <summary>Child nodes.</summary>
    public MenuItemNodeCollection Children { get; private set; }

    public ICommand Command
    {
      get { return command; }
      set
      {
        // Commands compare by reference, so assigning the same instance again raises no
        // notification.
        if (command != value)
        {
          command = value;
          RaisePropertyChanged(() => Command);
        }
      }
    }

    public Uri ImageSource
    {
      get { return imageSource; }
      set
      {
        if (imageSource != value)
        {
          imageSource = value;
          RaisePropertyChanged(() => ImageSource);
        }
      }
    }

    public string Text
    {
      get { return text; }
      set
      {
        if (text != value)
        {
          text = value;
          RaisePropertyChanged(() => Text);
        }
      }
    }

    #endregion Properties
  }
}
