namespace VALRADOR.Windows.MVVM
{
  /// <summary>
  /// Buttons available for dialog.
  /// </summary>
  public enum DialogButton
  {
    /// <summary>
    /// The OK
    /// </summary>
    OK,

    /// <summary>
    /// The OK cancel
    /// </summary>
    OKCancel,

    /// <summary>
    /// The yes no
    /// </summary>
    YesNo,

    /// <summary>
    /// The yes no cancel
    /// </summary>
    YesNoCancel
  }
}
