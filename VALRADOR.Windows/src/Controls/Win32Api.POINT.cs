using System;
using System.Runtime.InteropServices;

namespace VALRADOR.Windows.Controls
{
  /// <summary>
  /// Win32 POINT, a field of <see cref="WINDOWPLACEMENT"/>.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  [Serializable]
  public struct POINT
  {
    public int X;
    public int Y;
  }

  /// <summary>
  /// Win32 RECT, a field of <see cref="WINDOWPLACEMENT"/>.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  [Serializable]
  public struct RECT
  {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
  }
}
