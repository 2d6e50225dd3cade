/*
 * Maps a numeric value to a color through a list of value-color keys kept sorted by value.
 * GetColor returns the end colors outside the key range and blends RGB linearly between the two
 * keys around the value. GetKeyIndexBelow reports which key band a value falls in, so callers can
 * tell when a value crosses a key. Create32BppArgbByteTable runs GetColor once for each of the 256
 * byte values, so a byte image can then be colored by table lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

namespace VALRADOR.Windows.DirectX.Graph
{
    public class GradientColorKey
    {
        /// <summary>
        /// Kept sorted by Value ascending; GetColor and GetKeyIndexBelow depend on that order.
        /// </summary>
        private GradientKeyValue[] colors;
        private readonly GradientKeyComparer comparer = new GradientKeyComparer();
        public GradientKeyValue this[int idx] {
            get { return colors[idx]; }
        }
        private class GradientKeyComparer : IComparer
        {

            public int Compare(object x, object y)
            {
                return ((GradientKeyValue)x).Value.CompareTo((double)y);
            }
        }
        public GradientColorKey()
        {
            colors = new GradientKeyValue[0];
        }

        public void SetColors(GradientKeyValue[] colorsGradientKeys)
        {
            // The caller's array is cloned before sorting, so later edits to it do not change this
            // key and the caller's own order is left as passed.
            colors = (GradientKeyValue[])colorsGradientKeys.Clone();
            Array.Sort(colors, (x, y) => x.Value.CompareTo(y.Value));
        }

        public static GradientColorKey DefaultRSSIGradient
        {
            get
            {
                // Each read of this property builds a new, independent key.
                GradientColorKey gck = new GradientColorKey();
                gck.SetColors(new GradientKeyValue[]
                {
                    new GradientKeyValue(-90.0,Color.Black),
                    new GradientKeyValue(-60.0,Color.Blue),
                    new GradientKeyValue(-50.0,Color.Lime),
                    new GradientKeyValue(-30.0,Color.Yellow),
                    new GradientKeyValue(-20.0,Color.Orange),
                    new GradientKeyValue(0,Color.Red),
                    new GradientKeyValue(10.0,Color.Magenta),
                });
                return gck;
            }
        }

        /// <summary>
        /// Creates an array of 256 entries containing the ARGB color values corresponding to the entries
        /// 0-255 in a 32 bpp palette image.  Use this table by ORing it with your 32bpp intensity color image:
        ///     int[] argbTable = ColorKey.CreateARGBByteTable(delegate(byte index){
        ///         double d = /* some function to produce a value for this index */;
        ///         return d;
        ///     });
        ///     image[y*yStride + x] |= argbTable[image[y*yStride + x]];
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public int[] Create32BppArgbByteTable(Func<byte, double> function)
        {
            int[] table = new int[256];
            for (int i = 0; i < table.Length; i++)
            {
                // The function's result for each byte goes through GetColor, so values outside the
                // key range take the end colors.
                table[i] = GetColor(function((byte)i)).ToArgb();
            }
            return table;
        }

        public Color GetColor(double value)
        {
            if (colors.Length == 0)
            {
                return Color.Black;
            }
            // A value at or beyond either end key returns that key's color exactly; this also
            // guarantees that the search loop below stops before the last key.
            if (value <= colors[0].Value)
            {
                return colors[0].Color;
            }
            if (value >= colors[colors.Length - 1].Value)
            {
                return colors[colors.Length - 1].Color;
            }

            int i = 0;
            while (value > colors[i + 1].Value)
            {
                i++;
            }
            GradientKeyValue kv1 = colors[i];
            GradientKeyValue kv2 = colors[i + 1];
            // Example with the default keys: -55 lies between -60 Blue and -50 Lime, so f = 0.5,
            // giving R 0, G round(127.5) = 128 and B round(127.5) = 128.
            double f = (value - kv1.Value) / (kv2.Value - kv1.Value);
            byte r = (byte)Math.Round((double)kv1.Color.R + (kv2.Color.R - kv1.Color.R)*f);
            byte g = (byte)Math.Round((double)kv1.Color.G + (kv2.Color.G - kv1.Color.G) * f);
            byte b = (byte)Math.Round((double)kv1.Color.B + (kv2.Color.B - kv1.Color.B) * f);
            // The result is built from R, G and B only, so it is opaque whatever alpha the keys
            // carry.
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Returns the index of the last key whose value is at or below value, or -1 when value is
        /// below every key or there are no keys. With the default keys, -55 gives 1, -60 gives 1,
        /// -100 gives -1 and 20 gives 6.
        /// </summary>
        public int GetKeyIndexBelow(double value)
        {
            if (colors.Length == 0)
            {
                return -1;
            }
            int i;
            for (i = 0; i < colors.Length; i++)
            {
                if (value < colors[i].Value)
                {
                    break;
                }
            }
            return i - 1;
        }

        public GradientKeyValue[] GetSortedKeys()
        {
            return (GradientKeyValue[])colors.Clone();
        }
    }

    public struct GradientKeyValue
    {
        public GradientKeyValue(double value, Color color) : this() {
            Value = value;
            Color = color;
        }
        public Color Color { get; set; }
        public double Value { get; set; }

    }

}
