namespace VALRADOR.Windows.Controls
{
  /// <summary>
  /// Kinds of color dialog.
  /// </summary>
  public enum EColorDialog
  {
    /// <summary>
    /// Member order sets the numeric values; Standard is 0 and so the default.
    /// </summary>
    Standard,

    Full,

    StandardWithAlpha,

    FullWithAlpha
  }
}
