/*
 * Scales a graph's margin from 96-dpi units to the system DPI, which it reads through reflection
 * from non-public static properties of WPF SystemParameters.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using VALRADOR.Windows.DirectX.Graph;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    public class GraphMarginHelper
    {
        public static Padding CalculateGraphMarginFromSystemDpi(D3DGraph graph)
        {
            var dpiXProperty = typeof(SystemParameters).GetProperty("DpiX",
                                                                    BindingFlags.NonPublic | BindingFlags.Static);
            var dpiYProperty = typeof(SystemParameters).GetProperty("Dpi",
                                                                    BindingFlags.NonPublic | BindingFlags.Static);
            var dpiX = (int) dpiXProperty.GetValue(null, null);
            var dpiY = (int) dpiYProperty.GetValue(null, null);
            var padding = graph.GraphMargin;
            // The horizontal sides use DpiX and the vertical sides use Dpi. At 144 dpi the factor
            // is 1.5, so a margin of 10 becomes 15, and the cast truncates, so 7 becomes 10 rather
            // than 10.5.
            padding.Left = (int) ((dpiX/96.0)*padding.Left);
            padding.Right = (int) ((dpiX/96.0)*padding.Right);
            padding.Top = (int) ((dpiY/96.0)*padding.Top);
            padding.Bottom = (int) ((dpiY/96.0)*padding.Bottom);
            return padding;
        }
    }
}
