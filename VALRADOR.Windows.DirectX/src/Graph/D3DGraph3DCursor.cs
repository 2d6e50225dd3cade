/*
 * Draws a graph cursor whose arrow is a lit 3D mesh, made of a head and a shaft loaded from PLY
 * model data, each held in its own Direct3D vertex buffer. The constructor parses both meshes and
 * takes the vertex and triangle counts from them. AllocateD3DResources creates the buffers and
 * registers the cursor with the graph's animated objects. ComputeArrow shapes the meshes for a
 * vertical cursor, computes the head's normals and copies both vertex arrays into the buffers.
 * RenderArrow draws the two meshes, spinning them while the graph animates, and
 * DestroyD3DResources releases the buffers and unregisters the cursor.
 */
using System;
using System.IO;
using System.Drawing;
using VALRADOR.Windows.DirectX;
using VALRADOR.Windows.DirectX.Direct3D9;

using SlimDX;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
    public class D3DGraph3DCursor: D3DGraphCursor
    {
        /// <summary>
        /// Created by AllocateD3DResources and set back to null by DestroyD3DResources; the upload
        /// methods do nothing while their buffer is null.
        /// </summary>
        protected VertexBuffer vbArrowHead;
        protected VertexBuffer vbArrowShaft;
        /// <summary>
        /// Null until ComputeArrow builds them, so null also means "not yet shaped". They are kept
        /// when the device buffers are destroyed, so AllocateD3DResources can refill new buffers
        /// from them.
        /// </summary>
        protected PositionNormalVertex[] verticesArrowHead;
        protected PositionNormalVertex[] verticesArrowShaft;

        protected Graph3DModel arrowShaftModel;
        protected Graph3DModel arrowHeadModel;

        /// <summary>
        /// Set once in the constructor. Primitive counts are vertex counts divided by 3 because
        /// both meshes are drawn as triangle lists; for example, 36 vertices give 12 triangles, and
        /// integer division drops any leftover vertices.
        /// </summary>
        protected virtual int NUM_ARROW_HEAD_PRIMITIVES { get; set; }
        protected virtual int NUM_ARROW_HEAD_VERTICES { get; set; }

        protected virtual int NUM_ARROW_SHAFT_PRIMITIVES { get; set; }
        protected virtual int NUM_ARROW_SHAFT_VERTICES { get; set; }
        /// <summary>
        /// Measures elapsed time for the arrow's spin in RenderArrow; it runs only while the graph
        /// is animating.
        /// </summary>
        protected System.Diagnostics.Stopwatch swAnimation;

        /// <summary>
        /// Position plus normal with no per-vertex colour, matching PositionNormalVertex, so the
        /// arrow's colour comes from the material and the lighting.
        /// </summary>
        protected override VertexFormat ARROW_VERTEX_FORMAT { get { return VertexFormat.Position | VertexFormat.Normal; } }

        /// <summary>
        /// Marshalled struct sizes serve both as the stream stride and as the per-vertex size when
        /// sizing buffers and lock ranges.
        /// </summary>
        protected override int LINE_VERTEX_SIZE { get { return System.Runtime.InteropServices.Marshal.SizeOf(typeof(PositionColorVertex)); } }
        protected override int ARROW_VERTEX_SIZE { get { return System.Runtime.InteropServices.Marshal.SizeOf(typeof(PositionNormalVertex)); } }

        public D3DGraph3DCursor()
        {
            vbArrowHead = null;

            verticesArrowHead = null;
            // Height sets the arrow's total length and Thickness sets the shaft's cross-section
            // scale in ComputeArrow; RenderArrow also divides by Width to flatten depth.
            arrowFmt = new ArrowFormat { Color = this.Color, Thickness = 5, halfWidth = 10, Height = 40 };
            swAnimation = new System.Diagnostics.Stopwatch();
            // Each model is parsed from an in-memory byte array as PLY, and the using block
            // disposes the stream after parsing.
            using (MemoryStream ms = new MemoryStream(FancyCursor.Cube))
                arrowShaftModel = new Graph3DModel(ms, Graph3DModel.ModelFormat.PLY);
            using (MemoryStream ms = new MemoryStream(FancyCursor.ArrowHead))
                arrowHeadModel = new Graph3DModel(ms, Graph3DModel.ModelFormat.PLY);

            NUM_ARROW_HEAD_PRIMITIVES = arrowHeadModel.Vertices.Length / 3;
            NUM_ARROW_HEAD_VERTICES = arrowHeadModel.Vertices.Length;

            NUM_ARROW_SHAFT_PRIMITIVES = arrowShaftModel.Vertices.Length / 3;
            NUM_ARROW_SHAFT_VERTICES = arrowShaftModel.Vertices.Length;
        }

        protected override void ComputeArrow()
        {
            // Nothing is built when there is no graph, the cursor is hidden or the style lacks the
            // Arrow flag. Only the vertical orientation builds meshes here.
            if (graph == null || !visible || (style & CursorStyle.Arrow) != CursorStyle.Arrow)
                return;
            if (orientation == CursorOrientation.Vertical)
            {
                // ResetTransform comes before rotating and scaling, so rebuilding the head does
                // not compound earlier transforms. The head is scaled by 0.75·Width along Y and by
                // 0.5·Width along X and Z; for example, Width 20 gives 15 and 10.
                if (verticesArrowHead == null)
                {
                    arrowHeadModel.ResetTransform();
                    arrowHeadModel.RotateX(-(float)Math.PI / 2f);
                    arrowHeadModel.Scale((float)(0.5 * arrowFmt.Width), (float)(0.75 * arrowFmt.Width), (float)(0.5 * arrowFmt.Width));
                    verticesArrowHead = arrowHeadModel.Vertices;
                    // Normals must be filled before the upload, because the upload copies the
                    // whole vertex records, including the normal fields.
                    ComputeArrowNormals();                    
                    // If the buffer does not exist yet, this upload is skipped and
                    // AllocateD3DResources does it later from verticesArrowHead.
                    UpdateArrowHeadVertexBufferFromVertices(NUM_ARROW_HEAD_VERTICES);
                }

                if (verticesArrowShaft == null)
                {
                    // The shaft takes the height that is left after the head. It is clamped to 0
                    // when Height is less than the head, so the scale never mirrors the mesh.
                    float length = (float)(arrowFmt.Height - 0.75 * arrowFmt.Width);
                    if (length < 0)
                        length = 0;
                    arrowShaftModel.ResetTransform();
                    arrowShaftModel.RotateX(-(float)Math.PI / 2f);
                    arrowShaftModel.Scale((float)arrowFmt.Thickness, length, (float)arrowFmt.Thickness);
                    // Shifts the shaft along Y by the head's scaled height, 0.75·Width. With
                    // Height 40 and Width 20, the shaft is scaled to length 25 and offset by 15.
                    arrowShaftModel.Translate(0f, (float)arrowFmt.Width * 0.75f, 0f);
                    verticesArrowShaft = arrowShaftModel.Vertices;
                    UpdateArrowShaftVertexBufferFromVertices(NUM_ARROW_SHAFT_VERTICES);
                }
            }
        }

        /// <summary>
        /// For each triangle, the face normal (the cross product of two edges) is scaled by mag and
        /// added to the centroid, giving a point just off the face. Each corner's normal is then
        /// the unit vector from that corner to the point, so normals lean away from the face centre
        /// and shading looks rounded rather than flat. Requires the vertex count to be a multiple
        /// of 3.
        /// </summary>
        protected virtual void ComputeArrowNormals()
        {
            // Height of the point above the face: larger values bring the corner normals closer to
            // the face normal, and smaller values tilt them toward the face plane.
            float mag = 0.5f;
            Vector3 nctr, norm, p1, p2, p3, q1, q2, r1, r2, r3, tmp;
            for (int i = 0; i < verticesArrowHead.Length; i += 3)
            {
                p1 = new Vector3(verticesArrowHead[i].x, verticesArrowHead[i].y, verticesArrowHead[i].z);
                p2 = new Vector3(verticesArrowHead[i + 1].x, verticesArrowHead[i + 1].y, verticesArrowHead[i + 1].z);
                p3 = new Vector3(verticesArrowHead[i + 2].x, verticesArrowHead[i + 2].y, verticesArrowHead[i + 2].z);

                nctr.X = 0.33333334f * (p1.X + p2.X + p3.X);
                nctr.Y = 0.33333334f * (p1.Y + p2.Y + p3.Y);
                nctr.Z = 0.33333334f * (p1.Z + p2.Z + p3.Z);

                q1 = Vector3.Subtract(p2, p1);
                q2 = Vector3.Subtract(p3, p1);
                // The sign of the cross product follows the winding order p1, p2, p3, so the
                // normals point to the side that winding faces.
                tmp = Vector3.Cross(q1, q2);
                tmp.Normalize();

                tmp=Vector3.Multiply(tmp, mag);

                norm = Vector3.Add(nctr, tmp);

                r1 = Vector3.Subtract(norm, p1);
                r2 = Vector3.Subtract(norm, p2);
                r3 = Vector3.Subtract(norm, p3);

                r1.Normalize();
                r2.Normalize();
                r3.Normalize();

                verticesArrowHead[i].nx = r1.X;
                verticesArrowHead[i].ny = r1.Y;
                verticesArrowHead[i].nz = r1.Z;

                verticesArrowHead[i + 1].nx = r2.X;
                verticesArrowHead[i + 1].ny = r2.Y;
                verticesArrowHead[i + 1].nz = r2.Z;

                verticesArrowHead[i + 2].nx = r3.X;
                verticesArrowHead[i + 2].ny = r3.Y;
                verticesArrowHead[i + 2].nz = r3.Z;
            }
        }
        /// <summary>
        /// Left empty because the arrow is uploaded in two parts by the head and shaft methods
        /// below.
        /// </summary>
        protected override void UpdateArrowVertexBufferFromVertices(int numVertices)
        {
        }
        /// <summary>
        /// Skips the upload when the buffer or the vertices are missing, or when the count is 1 or
        /// less or larger than the buffer holds. Locks the whole buffer and writes the first
        /// numVertices records; any exception is swallowed, so a failed upload leaves the previous
        /// contents.
        /// </summary>
        protected void UpdateArrowHeadVertexBufferFromVertices(int numVertices)
        {
            if (vbArrowHead == null)
                return;

            if (verticesArrowHead == null)
                return;

            if (numVertices <= 1)
                return;
            if (numVertices > NUM_ARROW_HEAD_VERTICES)
                return;

            DataStream ds = null;

            try
            {
                ds = vbArrowHead.Lock(0, ARROW_VERTEX_SIZE * NUM_ARROW_HEAD_VERTICES, LockFlags.None);
                ds.WriteRange(verticesArrowHead, 0, numVertices);
            }
            catch (Exception)
            { }
            finally
            {
                try
                {
                    // Unlock is called only when Lock returned a stream, so a failed lock is never
                    // unlocked.
                    if (ds != null)
                    {
                        vbArrowHead.Unlock();
                    }
                }
                catch (Exception)
                { }
            }
        }
        protected void UpdateArrowShaftVertexBufferFromVertices(int numVertices)
        {
            if (vbArrowShaft == null)
                return;

            if (verticesArrowShaft == null)
                return;

            if (numVertices <= 1)
                return;
            if (numVertices > NUM_ARROW_SHAFT_VERTICES)
                return;

            DataStream ds = null;

            try
            {
                ds = vbArrowShaft.Lock(0, ARROW_VERTEX_SIZE * NUM_ARROW_SHAFT_VERTICES, LockFlags.None);
                ds.WriteRange(verticesArrowShaft, 0, numVertices);
            }
            catch (Exception)
            { }
            finally
            {
                try
                {
                    if (ds != null)
                    {
                        vbArrowShaft.Unlock();
                    }
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// The world transform maps the mesh from its own units into data units, then places it at
        /// X and yVal. a and b are data units per GraphBounds unit; for example, a YSpan width of
        /// 100 over a bounds height of 400 gives a = 0.25, so a 40-unit arrow covers 10 data units.
        /// </summary>
        protected override void RenderArrow(Device d3dDevice, double yVal)
        {
            Span xSpan, ySpan;
            float a, b;
            // Uses the secondary axes' spans when the cursor is attached to them.
            xSpan = useXAxis2 ? (Span)graph.XSpan2.Clone() : (Span)graph.XSpan.Clone();
            ySpan = useYAxis2 ? (Span)graph.YSpan2.Clone() : (Span)graph.YSpan.Clone();

            a = (float)(ySpan.Width / graph.GraphBounds.Height);
            b = (float)(xSpan.Width / graph.GraphBounds.Width);

            // z2 evaluates to 0.25 and is the arrow's depth position. The Z scale z1/Width
            // flattens the mesh; with Width 20 it is 0.005.
            float z1 = 0.10000001f;
            float z2 = 0.2f + z1 / 2f;

            Matrix savemxWorld = d3dDevice.GetTransform(TransformState.World);

            // When animation stops, the angle returns to 0 and the stopwatch is reset, so the next
            // animation starts its turn from zero.
            if (!graph.Animating)
            {
                arrowRotation = 0f;
                if (swAnimation.IsRunning)
                {
                    swAnimation.Stop();
                    swAnimation.Reset();
                }
            }
            else
            {
                if (swAnimation.IsRunning)
                {
                    // One full turn every 5000 ms; for example, 1250 ms gives 1250/2500·π = π/2.
                    // On the first animating frame the stopwatch is only started and the previous
                    // angle is kept.
                    arrowRotation = (float)(swAnimation.ElapsedMilliseconds % 5000L / 2500.0d * Math.PI);
                }
                else
                    swAnimation.Start();
            }
            Matrix mxRotate = Matrix.RotationY((float)arrowRotation);
            if (graph.Animating)
                arrowRotation += (float)(Math.PI / 30.0d);

            // Keeps the stored angle within one turn.
            if (arrowRotation >= (float)(Math.PI * 2.0d))
                arrowRotation -= (float)(Math.PI * 2.0d);

            Matrix mxScale = Matrix.Scaling(b, a, z1 / (float)arrowFmt.Width);
            Matrix mxTranslate = Matrix.Translation((float)X, (float)yVal, z2);
            // With row vectors, the mesh is rotated first, then scaled, then translated, and
            // finally passed through the world transform saved from the caller. Rotating before
            // the non-uniform scale makes the spin happen in the mesh's own proportions.
            Matrix mxTransform = Matrix.Multiply(mxRotate, mxScale);

            mxTransform = Matrix.Multiply(mxTransform, mxTranslate);
            mxTransform = Matrix.Multiply(mxTransform, savemxWorld);

            // The head is drawn shiny and the shaft matte; the two materials differ only in
            // specular colour and power.
            Material saveMaterial = d3dDevice.Material;
            Material shinyMaterial = new Material
            {
                Ambient = new Color4(1f, 0.8f, 0.8f, 0.8f),
                Diffuse = new Color4(0.85f, 0.8f, 0.8f, 0.8f),
                Emissive = new Color4(System.Drawing.Color.Black),
                Specular = new Color4(System.Drawing.Color.White),
                Power = 15f
            };
            Material matteMaterial = new Material
            {
                Ambient = new Color4(1f, 0.8f, 0.8f, 0.8f),
                Diffuse = new Color4(0.85f, 0.8f, 0.8f, 0.8f),
                Emissive = new Color4(System.Drawing.Color.Black),
                Specular = new Color4(System.Drawing.Color.Black),
                Power = 0f
            };

            d3dDevice.Material = shinyMaterial;
            // Emissive colour is taken from the material (black) while the arrow is drawn, and the
            // previous source is restored afterwards.
            ColorSource saveEmissiveSource = (ColorSource)d3dDevice.GetRenderState(RenderState.EmissiveMaterialSource);
            d3dDevice.SetRenderState<ColorSource>(RenderState.EmissiveMaterialSource, ColorSource.Material);

            // The model's own transform from ComputeArrow is applied before the cursor placement.
            Matrix mxHead = Matrix.Multiply(arrowHeadModel.Transform, mxTransform);
            d3dDevice.SetTransform(TransformState.World, mxHead);
            d3dDevice.SetStreamSource(0, vbArrowHead, 0, ARROW_VERTEX_SIZE);
            d3dDevice.VertexFormat = ARROW_VERTEX_FORMAT;
            d3dDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, NUM_ARROW_HEAD_PRIMITIVES);

            d3dDevice.Material = matteMaterial;
            Matrix mxShaft = Matrix.Multiply(arrowShaftModel.Transform, mxTransform);
            d3dDevice.SetTransform(TransformState.World, mxShaft);
            d3dDevice.SetStreamSource(0, vbArrowShaft, 0, ARROW_VERTEX_SIZE);
            d3dDevice.VertexFormat = ARROW_VERTEX_FORMAT;
            d3dDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, NUM_ARROW_SHAFT_PRIMITIVES);

            // Restores the emissive source, material and world transform so that later drawing is
            // unaffected.
            d3dDevice.SetRenderState<ColorSource>(RenderState.EmissiveMaterialSource, saveEmissiveSource);
            d3dDevice.Material = saveMaterial;
            d3dDevice.SetTransform(TransformState.World, savemxWorld);
        }

        /// <summary>
        /// Each resource is created only when it is null, so repeated calls do not create
        /// duplicates. The buffers are in the default pool and lose their contents with the device,
        /// so existing line vertices and the cached arrow vertex arrays are uploaded again.
        /// </summary>
        public override void AllocateD3DResources(Device d3dDevice)
        {
            if (vbLine == null)
                vbLine = new VertexBuffer(d3dDevice, NUM_LINE_VERTICES * LINE_VERTEX_SIZE, 
                    Usage.WriteOnly, VertexFormat.Position | VertexFormat.Diffuse, Pool.Default);

            if (vbArrowHead == null)
                vbArrowHead = new VertexBuffer(d3dDevice, NUM_ARROW_HEAD_VERTICES * ARROW_VERTEX_SIZE,
                    Usage.WriteOnly, ARROW_VERTEX_FORMAT, Pool.Default);

            if (vbArrowShaft == null)
                vbArrowShaft = new VertexBuffer(d3dDevice, NUM_ARROW_SHAFT_VERTICES * ARROW_VERTEX_SIZE,
                    Usage.WriteOnly, ARROW_VERTEX_FORMAT, Pool.Default);

            if (dxFont == null && Font!=null)
                dxFont = new SlimDX.Direct3D9.Font(d3dDevice, Font);

            if (fontSprite == null)
                fontSprite = new SlimDX.Direct3D9.Sprite(d3dDevice);

            if (numBarLines > 0)
            {
                UpdateLineVertexBufferFromVertices(numBarLines * NUM_VERTICES_PER_BAR_LINE);
            }

            // Registers the cursor on every allocation; DestroyD3DResources removes it again.
            graph.AddAnimatedObject(this);
            if (verticesArrowHead != null)
                UpdateArrowHeadVertexBufferFromVertices(NUM_ARROW_HEAD_VERTICES);
            if (verticesArrowShaft != null)
                UpdateArrowShaftVertexBufferFromVertices(NUM_ARROW_SHAFT_VERTICES);
        }

        /// <summary>
        /// Disposes each resource and sets it to null, so the next AllocateD3DResources creates it
        /// again.
        /// </summary>
        public override void DestroyD3DResources(Device d3dDevice)
        {
            if (vbLine != null)
            {
                vbLine.Dispose();
                vbLine = null;
            }
            
            if (vbArrowHead != null)
            {
                vbArrowHead.Dispose();
                vbArrowHead = null;
            }
            if (vbArrowShaft != null)
            {
                vbArrowShaft.Dispose();
                vbArrowShaft = null;
            }

            if (dxFont != null)
            {
                dxFont.Dispose();
                dxFont = null;
            }

            if (fontSprite != null)
            {
                fontSprite.Dispose();
                fontSprite = null;
            }
            graph.RemoveAnimatedObject(this);
        }
    }
}
