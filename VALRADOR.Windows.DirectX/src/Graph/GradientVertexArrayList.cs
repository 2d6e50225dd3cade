/*
 * Collects vertices for a line strip whose color follows y through a GradientColorKey. Each added
 * vertex is colored from its y. When the step from the previous vertex crosses one or more key
 * values, a vertex is inserted on the segment at each crossed key value and given that key's
 * color, so the bands change color exactly at the key boundaries. The backing array grows on
 * demand, and SizeChanged is raised when it is replaced.
 */
using System;
using VALRADOR.Windows.DirectX.Direct3D9;
using SlimDX.Direct3D9;
using System.Drawing;

namespace VALRADOR.Windows.DirectX.Graph
{
    public class GradientVertexArrayList
    {
        protected PositionColorVertex[] vertices;
        protected int currentVertex;
        protected GradientColorKey colorKey;
        /// <summary>
        /// Key band of the last vertex added. -2 means no vertex yet and is kept apart from -1,
        /// which is a real band below the first key.
        /// </summary>
        protected int lastColorIdx;

        public int Size { get { return vertices.Length; } }

        /// <summary>
        /// Returns the live backing array, which is replaced when it grows; only the first
        /// NumVertices entries are meaningful.
        /// </summary>
        public PositionColorVertex[] Vertices { get { return vertices; } }

        public int NumLines { get { return currentVertex <= 1 ? 0 : currentVertex - 1; } }

        public int NumVertices { get { return currentVertex; } }

        public GradientColorKey ColorKey {
            get { return colorKey; }
        } 

        public GradientVertexArrayList(int initialSize, GradientColorKey colorKey)
        {
            if (initialSize < 1)
            {
                throw new ArgumentOutOfRangeException("size", "Size must be at least 1.");
            }
            vertices = new PositionColorVertex[initialSize];
            currentVertex = 0;
            this.colorKey = colorKey;
            lastColorIdx = -2;
        }

        public void Clear()
        {
            // Capacity is kept; only the count and the band tracking are reset.
            currentVertex = 0;
            lastColorIdx = -2;
        }

        public EventHandler SizeChanged;
        protected void OnSizeChanged()
        {
            EventHandler handler = SizeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void AddVertex(float x, float y, float z)
        {
            AddVertex(new PositionColorVertex() { x = x, y = y, z = z });
        }

        public void AddVertex(PositionColorVertex vertex)
        {
            //This adds a vertex to the array, but also checks if it is crossing a color boundary and adds additional
            //vertices if necessary

            int keyIndex = colorKey.GetKeyIndexBelow(vertex.y);
            if(keyIndex < lastColorIdx)
            {
                //This means we are crossing a color boundary going down, so insert additional points crossing the boundary
                PositionColorVertex lastVertex = vertices[currentVertex - 1];
                // slopeInv is the change in x per unit of y along the segment, so x at any
                // boundary y is slopeInv*y + intercept. Different bands imply different y values,
                // so the divisor is never zero.
                float slopeInv = (lastVertex.x - vertex.x) / (lastVertex.y - vertex.y);
                float intercept = vertex.x - slopeInv * vertex.y;
                // Going down, key i marks the lower edge of band i, so the crossed keys run from
                // the old band down to one above the new band, in descending order.
                for(int i = lastColorIdx; i > keyIndex; i--)
                {
                    vertices[currentVertex].x = slopeInv * (float)colorKey[i].Value + intercept;
                    vertices[currentVertex].y = (float)colorKey[i].Value;
                    vertices[currentVertex].z = vertex.z;
                    vertices[currentVertex].Color = (uint)colorKey[i].Color.ToArgb();
                    IncrementCurrentVertex();
                }
            }
            else if(keyIndex > lastColorIdx && lastColorIdx != -2)
            {
                //This means we are crossing a color boundary going up, so insert additional points crossing the boundary
                //We check if we are on the first vertex.  If we just started, there's no need to fit points
                PositionColorVertex lastVertex = vertices[currentVertex - 1];
                float slopeInv = (lastVertex.x - vertex.x) / (lastVertex.y - vertex.y);
                float intercept = vertex.x - slopeInv * vertex.y;
                // Example with the default keys: moving from (0,-70) in band 0 to (10,-40) in band
                // 2 crosses keys 1 and 2, inserting (3.33,-60) in Blue and (6.67,-50) in Lime
                // before the new vertex.
                for (int i = lastColorIdx + 1; i <= keyIndex; i++)
                {
                    vertices[currentVertex].x = slopeInv * (float)colorKey[i].Value + intercept;
                    vertices[currentVertex].y = (float)colorKey[i].Value;
                    vertices[currentVertex].z = vertex.z;
                    vertices[currentVertex].Color = (uint)(colorKey[i].Color.ToArgb());
                    IncrementCurrentVertex();
                }
            }
            lastColorIdx = keyIndex;
            vertex.Color = (uint)colorKey.GetColor(vertex.y).ToArgb();
            vertices[currentVertex] = vertex;
            IncrementCurrentVertex();
        }

        protected void IncrementCurrentVertex()
        {
            // After each increment there is still a free slot at currentVertex, which the writes
            // in AddVertex rely on. Growth is 20% with at least 10 more slots: 10 becomes 20, and
            // 100 becomes 120.
            if (++currentVertex >= vertices.Length)
            {
                int newSize = (int)(vertices.Length * 1.2);
                if (newSize < vertices.Length + 10)
                {
                    newSize = vertices.Length + 10;
                }
                PositionColorVertex[] newVertices = new PositionColorVertex[newSize];
                Array.Copy(vertices, newVertices, vertices.Length);
                vertices = newVertices;
                OnSizeChanged();
            }
        }
    }
}
