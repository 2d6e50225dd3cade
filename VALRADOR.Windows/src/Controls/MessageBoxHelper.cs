/*
 * Shared per-thread state links the two methods: PrepToCenterMessageBoxOnWindow stores the owner's
 * screen rectangle and the hook handle, and CbtHook reads both when the next window on this thread
 * is activated. So the prep call must run on the thread that then shows the box, just before
 * showing it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace VALRADOR.Windows.Controls
{
  /// <summary>
  /// Centres the next message box shown on this thread on a window: a CBT hook moves the box when
  /// Windows activates it, then removes itself.
  /// </summary>
  public static class MessageBoxHelper
  {
    private const int WH_CBT = 5;
    private const int HCBT_ACTIVATE = 5;

    private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

    // Kept in a field so the delegate handed to Windows is not collected.
    private static readonly HookProc hookProc = CbtHook;

    /// <summary>
    /// This is non-zero while a hook is pending on this thread, and a second prep call is then
    /// ignored, so the first owner's rectangle stays in effect.
    /// </summary>
    [ThreadStatic]
    private static IntPtr hook;

    [ThreadStatic]
    private static RECT ownerRect;

    public static void PrepToCenterMessageBoxOnWindow(Window owner)
    {
      if (owner == null || hook != IntPtr.Zero)
      {
        return;
      }
      // Before the owner has been shown its handle is Zero, and then no hook is set.
      IntPtr handle = new WindowInteropHelper(owner).Handle;
      if (handle == IntPtr.Zero || !GetWindowRect(handle, out ownerRect))
      {
        return;
      }
      hook = SetWindowsHookEx(WH_CBT, hookProc, IntPtr.Zero, GetCurrentThreadId());
    }

    private static IntPtr CbtHook(int code, IntPtr wParam, IntPtr lParam)
    {
      IntPtr current = hook;
      if (code == HCBT_ACTIVATE)
      {
        RECT box;
        if (GetWindowRect(wParam, out box))
        {
          int width = box.Right - box.Left;
          int height = box.Bottom - box.Top;
          // With an owner from Left 100 to Right 900 and a box 300 wide, left is 100 + (800 - 300)
          // / 2 = 350. A box wider than the owner gets a left edge before the owner's.
          int left = ownerRect.Left + (ownerRect.Right - ownerRect.Left - width) / 2;
          int top = ownerRect.Top + (ownerRect.Bottom - ownerRect.Top - height) / 2;
          MoveWindow(wParam, left, top, width, height, false);
        }
        // The hook is removed on the first activation even if the rectangle could not be read, so
        // at most one window is moved per prep call.
        UnhookWindowsHookEx(current);
        hook = IntPtr.Zero;
      }
      return CallNextHookEx(current, code, wParam, lParam);
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

    [DllImport("user32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

    [DllImport("user32.dll")]
    private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

    [DllImport("kernel32.dll")]
    private static extern int GetCurrentThreadId();
  }
}
