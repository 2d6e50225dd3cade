namespace VALRADOR.Windows.MVVM
{
  /// <summary>
  /// Response of dialog.
  /// </summary>
  public enum DialogResponse
  {
    /// <summary>
    /// The cancel
    /// </summary>
    Cancel,

    /// <summary>
    /// The no
    /// </summary>
    No,

    /// <summary>
    /// The none
    /// </summary>
    None,

    /// <summary>
    /// The ok
    /// </summary>
    OK,

    /// <summary>
    /// The yes
    /// </summary>
    Yes
  }
}
