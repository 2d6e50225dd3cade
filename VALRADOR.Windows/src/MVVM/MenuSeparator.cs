namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// This class represents that a separator should be inserted into the menu
    /// </summary>
    public class MenuSeparator : MenuItemBase
    {
        /// <summary>
        /// Carries no state. It is recognised purely by its type, as RemoveSeparators does.
        /// </summary>
        public MenuSeparator()
        {
        }
    }
}
