/*
 * Exercises graph pieces: Span clamping and change events, sampled trace plots over an array or a
 * pooled buffer, gradient line vertices, the ASCII PLY parser and the 3D model transform, and
 * MultiFunction's upper envelope. Triangle is a one-face ASCII PLY mesh with positions and
 * normals, shared by the parser and model tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using VALRADOR.Windows;
using VALRADOR.Windows.DirectX.Direct3D9;
using VALRADOR.Windows.DirectX.Graph;
using VALRADOR.Windows.DirectX.Models;
using Xunit;

namespace ZenroTo.Tests {
    public class DirectXGraphTests {
        /// <summary>
        /// Three vertices, each with normal (0, 0, 1), and one face listing indices 0 1 2.
        /// </summary>
        private const string Triangle = "ply\nformat ascii 1.0\ncomment one face\nelement vertex 3\nproperty float x\nproperty float y\nproperty float z\n" +
            "property float nx\nproperty float ny\nproperty float nz\nelement face 1\nproperty list uchar uint vertex_indices\nend_header\n" +
            "0 0 0 0 0 1\n1 0 0 0 0 1\n0 1 0 0 0 1\n3 0 1 2\n";

        [Fact]
        public void SpanStaysWithinItsLimitsAndRefusesNegativeWidth() {
            var span = new Span();
            // Start and stop kept within 0 to 100, width within 10 to 50.
            span.SetLimits(0, 100, 10, 50);
            int changes = 0;
            span.SpanChanged += (s, e) => changes++;
            // SetSpan takes centre and width: centre 20 with width 20 gives start 10.
            span.SetSpan(20, 20);
            Assert.Equal(10, span.Start);
            // Width 80 is cut to 50, and a span centred at 95 would end at 120, so it is pushed
            // back to end at 100.
            span.SetSpan(95, 80);
            Assert.Equal(50, span.Width);
            Assert.Equal(100, span.Stop);
            // Width 1 is raised to the minimum 10.
            span.SetSpan(50, 1);
            Assert.Equal(10, span.Width);
            // Each of the three SetSpan calls raises SpanChanged once.
            Assert.Equal(3, changes);
            Assert.Throws<ArgumentException>(() => span.SetSpan(50, -5));
        }

        [Fact]
        public unsafe void TracePlotsFindValuesAndPeaksOverTheirSamples() {
            byte[] data = { 10, 50, 20, 90, 30 };
            // X0 100 and XResolution 10 map x to sample indexes; Y is Y0 plus the byte times
            // YResolution.
            var array = new TracePlot { DataBuffer = data, X0 = 100, XResolution = 10, Y0 = -100, YResolution = 0.5 };
            var buffer = new DisposableBuffer(data.Length);
            for (int i = 0; i < data.Length; i++) buffer.Buffer[i] = data[i];
            var pooled = new DisposableBufferTracePlot { DataBuffer = buffer, NumPointsInBuffer = data.Length, X0 = 100, XResolution = 10, Y0 = -100, YResolution = 0.5 };
            foreach (IFunction plot in new IFunction[] { array, pooled }) {
                // x = 112 falls on sample 1, byte 50: -100 + 50 * 0.5 = -75.
                Assert.Equal(-75, plot.ComputeY(112));
                // x = 50 lies before X0, so there is no value.
                Assert.True(double.IsNaN(plot.ComputeY(50)));
                // Between 105 and 135 the highest sample is byte 90 at index 3: -100 + 90 * 0.5 =
                // -55, with location given as the index, 3.
                Assert.Equal(-55, plot.PeakYOverRange(105, 135, out double location));
                Assert.Equal(3, location);
                // 150 to 170 lies past the five samples, so both the peak and its location are
                // NaN.
                Assert.True(double.IsNaN(plot.PeakYOverRange(150, 170, out location)));
                Assert.True(double.IsNaN(location));
            }

            // Without Y0 and YResolution a byte stands for its own value; a new y scale redraws the trace.
            var plain = new TracePlot { DataBuffer = data };
            // With the defaults, x = 3 is sample 3 and the byte 90 is the value.
            Assert.Equal(90, plain.ComputeY(3));
            plain.ComputePointsNeeded = false;
            plain.Y0 = -100;
            Assert.True(plain.ComputePointsNeeded);
            var plainPooled = new DisposableBufferTracePlot { DataBuffer = buffer, NumPointsInBuffer = data.Length };
            Assert.Equal(90, plainPooled.ComputeY(3));
            plainPooled.ComputePointsNeeded = false;
            plainPooled.YResolution = 0.5;
            Assert.True(plainPooled.ComputePointsNeeded);
        }

        [Fact]
        public void GradientLineGetsAVertexAtEachKeyItCrosses() {
            var key = new GradientColorKey();
            key.SetColors(new[] { new GradientKeyValue(-80, Color.Blue), new GradientKeyValue(-60, Color.Lime), new GradientKeyValue(-40, Color.Red) });
            var list = new GradientVertexArrayList(4, key);
            list.AddVertex(0, -30, 0);
            list.AddVertex(10, -90, 0);
            list.AddVertex(20, -30, 0);
            // Only the first NumVertices entries of Vertices hold vertices.
            PositionColorVertex[] v = list.Vertices.Take(list.NumVertices).ToArray();
            // Going from -30 down to -90 and back, a vertex is added at each key level crossed:
            // -40, -60, -80 on the way down and the same on the way up, nine in all.
            Assert.Equal(new float[] { -30, -40, -60, -80, -90, -80, -60, -40, -30 }, v.Select(x => x.y));
            // Index 2 is the -60 vertex, which takes the Lime key's colour; index 7 is the -40
            // vertex, Red.
            Assert.Equal((uint)Color.Lime.ToArgb(), v[2].Color);
            Assert.Equal((uint)Color.Red.ToArgb(), v[7].Color);
        }

        [Fact]
        public void PlyParserReadsTrianglesAndRefusesOtherHeaders() {
            var vertices = (PositionNormalVertex[])new PLYParser().ParseModel(PositionNormalVertex.Format, new StringReader(Triangle));
            Assert.Equal(3, vertices.Length);
            // Vertex 1 is the line "1 0 0 0 0 1", so x is 1; every normal's nz is 1.
            Assert.Equal(1, vertices[1].x);
            Assert.Equal(1, vertices[2].nz);
            // A binary format header is refused, and so is a property list that does not match the
            // vertex format.
            Assert.Throws<FormatException>(() => new PLYParser().ParseModel(PositionNormalVertex.Format, new StringReader(Triangle.Replace("ascii", "binary_little_endian"))));
            Assert.Throws<FormatException>(() => new PLYParser().ParseModel(PositionNormalVertex.Format, new StringReader(Triangle.Replace("property float nx", "property float u"))));
        }

        [Fact]
        public void Graph3DModelReadsAMeshAndComposesItsTransform() {
            var model = new Graph3DModel(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(Triangle)), Graph3DModel.ModelFormat.PLY);
            Assert.Equal(3, model.Vertices.Length);
            model.RotateX(-(float)Math.PI / 2);
            model.Scale(2, 2, 2);
            model.Translate(0, 5, 0);
            // A point at z = 1 ends up at y = 2 * 1 + 5 after the rotation maps z onto y.
            SlimDX.Matrix m = model.Transform;
            // SlimDX matrices act on row vectors, so the point (0, 0, 1) gets y = M32 + M42,
            // expected 7 to four decimal places.
            Assert.Equal(7, m.M31 * 0 + m.M32 * 1 + m.M42, 4);
        }

        [Fact]
        public void MultiFunctionGivesTheUpperEnvelope() {
            // Both plots use YResolution 1, so each value is its byte.
            var low = new TracePlot { DataBuffer = new byte[] { 10, 80, 10 }, YResolution = 1 };
            var high = new TracePlot { DataBuffer = new byte[] { 40, 20, 40 }, YResolution = 1 };
            var both = new MultiFunction(new IFunction[] { low, high });
            // The envelope takes the higher plot at each sample: max(10, 40) = 40 at 0 and max(80,
            // 20) = 80 at 1, where the peak is found.
            Assert.Equal(40, both.ComputeY(0));
            Assert.Equal(80, both.ComputeY(1));
            Assert.Equal(80, both.PeakYOverRange(0, 2, out double location));
            Assert.Equal(1, location);
        }
    }
}
