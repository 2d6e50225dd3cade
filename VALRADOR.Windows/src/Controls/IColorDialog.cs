/*
 * Contract for a modal color picker: seed a color, show it, then read the selection.
 */
using System.Windows.Media;

namespace VALRADOR.Windows.Controls
{
  internal interface IColorDialog
  {
    Color SelectedColor { get; set; }

    Color InitialColor { get; set; }

    bool? ShowDialog();
  }
}
