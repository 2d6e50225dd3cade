/*
 * Describes a color theme with a Black or White mode, five read-only drawing colors, a change
 * event for listeners, and a mode-swapping method.
 */
using System;
using System.Drawing;

namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
    public enum ColorMode
    {
        Black, White
    }

    public interface IColorTheme
    {
        ColorMode Mode { get; set; }

        Color ForegroundColor { get; }
        Color BackgroundColor { get; }
        Color GridColor { get; }
        Color BorderColor { get; }
        Color GridCenterColor { get; }

        event EventHandler ColorThemeChanged;

        void SwapModes();
    }    
}
