/*
 * Describes an arrow's width, height, line thickness and color; Width is kept as half its value in
 * halfWidth.
 */
using System.Drawing;

namespace VALRADOR.Windows.DirectX.Graph
{
    public struct ArrowFormat
    {
        internal double halfWidth;
        public double Width { get { return halfWidth * 2; } set { halfWidth = value / 2; } }
        public double Height { get; set; }
        public double Thickness { get; set; }
        public Color Color { get; set; }
    }

}
