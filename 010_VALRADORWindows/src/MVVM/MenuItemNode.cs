namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// This class represents an intented menu item
    /// </summary>
    public class MenuItemNode : MenuItemBase
    {
        #region Constructor
        /// <summary>
        /// Children is never null, because registration descends into it without checking.
        /// </summary>
        public MenuItemNode(string text)
        {
            this.Text = text;
            this.Children = new MenuItemNodeCollection();
        }
        #endregion

        #region Public Properties
        public MenuItemNodeCollection Children { get; private set; }
        #endregion
    }
}
