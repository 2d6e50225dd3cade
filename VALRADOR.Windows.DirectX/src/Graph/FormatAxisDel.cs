/*
 * Callback signatures that turn axis values and cursor coordinates into display text.
 */
#region using
using System.Windows.Forms;
#endregion

namespace VALRADOR.Windows.DirectX.Graph
{
    public delegate string FormatAxisDel(double value);
    public delegate string FormatCursorTextDel(double x, double y);
}
