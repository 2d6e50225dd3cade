/*
 * Key tests for filtering typed input: action, digit and decimal point keys.
 */
using System.Windows.Input;

namespace VALRADOR.Windows.Utils
{
  public static class KeyExtensionMethods
  {
    #region Methods

    public static bool IsActionKey(this Key inKey)
    {
      // Alt comes from the current keyboard state, not from inKey, so any key pressed with Alt
      // held counts.
      return (inKey == Key.Right
              || inKey == Key.Left
              || inKey == Key.Delete
              || inKey == Key.Back
              || inKey == Key.Tab
              || inKey == Key.Return
              || Keyboard.Modifiers.HasFlag(ModifierKeys.Alt));
    }

    public static bool IsNumberKey(this Key inKey)
    {
      // Treats D0 to D9 and NumPad0 to NumPad9 as contiguous ranges of Key values.
      if ((inKey < Key.D0 || inKey > Key.D9) && (inKey < Key.NumPad0 || inKey > Key.NumPad9))
      {
        return false;
      }

      return true;
    }

    public static bool IsPeriodKey(this Key inKey)
    {
      return (inKey == Key.Decimal || inKey == Key.OemPeriod);
    }

    #endregion Methods
  }
}
