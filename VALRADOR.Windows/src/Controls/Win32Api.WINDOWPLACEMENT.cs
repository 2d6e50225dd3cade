using System;
using System.Runtime.InteropServices;

namespace VALRADOR.Windows.Controls
{

  /// <summary>
  /// Wrapper for a struct required for PInvoke.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  [Serializable]
  public struct WINDOWPLACEMENT
  {
    /// <summary>
    /// Sequential layout: field order and types must match the native structure, and length is
    /// expected to hold its size in bytes.
    /// </summary>
    public int length;
    public int flags;
    public int showCmd;
    public POINT minPosition;
    public POINT maxPosition;
    public RECT normalPosition;
  }
}
