/*
 * Holds one of two colour modes and derives every graph colour from it on each read, so the colour
 * getters raise nothing themselves. Only Mode's setter raises ColorThemeChanged, and SwapModes
 * goes through that setter.
 */
using System;
using System.Drawing;

namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
    /// <summary>
    /// The graph colours: White mode draws black on white, Black mode white on black (the light and
    /// dark brushes of LogGraphView.xaml).
    /// </summary>
    public class ColorTheme : IColorTheme
    {
        private ColorMode mode = ColorMode.White;

        public event EventHandler ColorThemeChanged = delegate { };

        public ColorMode Mode
        {
            get { return mode; }
            set
            {
                // Setting the mode it already has raises nothing, so listeners redraw only on a
                // real change.
                if (value == mode)
                {
                    return;
                }
                mode = value;
                ColorThemeChanged(this, EventArgs.Empty);
            }
        }

        public Color ForegroundColor
        {
            get { return mode == ColorMode.Black ? Color.White : Color.Black; }
        }

        public Color BackgroundColor
        {
            get { return mode == ColorMode.Black ? Color.Black : Color.White; }
        }

        public Color GridColor
        {
            get { return mode == ColorMode.Black ? Color.FromArgb(64, 64, 64) : Color.LightGray; }
        }

        public Color BorderColor
        {
            get { return mode == ColorMode.Black ? Color.Gray : Color.DarkGray; }
        }

        public Color GridCenterColor
        {
            get { return mode == ColorMode.Black ? Color.DarkGray : Color.Gray; }
        }

        public void SwapModes()
        {
            // Toggles between the two modes, e.g. White becomes Black and raises one
            // ColorThemeChanged.
            Mode = mode == ColorMode.Black ? ColorMode.White : ColorMode.Black;
        }
    }
}
