namespace VALRADOR.Windows.MVVM
{
  /// <summary>
  /// Image to show in dialog.
  /// </summary>
  public enum DialogImage
  {
    /// <summary>
    /// The asterisk
    /// </summary>
    Asterisk,

    /// <summary>
    /// The error
    /// </summary>
    Error,

    /// <summary>
    /// The exclamation
    /// </summary>
    Exclamation,

    /// <summary>
    /// The hand
    /// </summary>
    Hand,

    /// <summary>
    /// The information
    /// </summary>
    Information,

    /// <summary>
    /// The none
    /// </summary>
    None,

    /// <summary>
    /// The question
    /// </summary>
    Question,

    /// <summary>
    /// The stop
    /// </summary>
    Stop,

    /// <summary>
    /// The warning
    /// </summary>
    Warning
  }
}
