/*
 * Loads a 3D model's vertices, with positions and normals, from PLY data read from a file or a
 * stream. It keeps a transform matrix built up by the Translate, Rotate and Scale calls.
 * GetPositionColorVertices turns the loaded vertices into position-color vertices that all share
 * one color.
 */
using System;
using VALRADOR.Windows.DirectX.Direct3D9;
using SlimDX.Direct3D9;
using System.IO;
using SlimDX;
using VALRADOR.Windows.DirectX.Models;
using System.Drawing;

namespace VALRADOR.Windows.DirectX.Graph
{
    public class Graph3DModel
    {
        public enum ModelFormat
        {
            /// <summary>
            /// This is the only format handled; any other value makes both constructors throw
            /// ArgumentException.
            /// </summary>
            PLY,
        }

        protected PositionNormalVertex[] vertices;
        protected Matrix transform;

        public PositionNormalVertex[] Vertices {
            get { return vertices; }
        }

        public Matrix Transform {
            get { return transform; }
        }

        public Graph3DModel(string fileName, ModelFormat modelFmt)
        {
            IModelParser modelParser = null;
            transform = Matrix.Identity;
            switch (modelFmt)
            {
                case ModelFormat.PLY:
                    modelParser = new PLYParser();
                    break;
                default:
                    throw new ArgumentException("Invalid model format.");
            }

            if (modelParser == null)
            {
                throw new ArgumentException("Invalid model format.");
            }

            // FileMode.Open requires the file to exist; the reader is disposed after parsing,
            // which closes the file.
            using (StreamReader file = new StreamReader(new FileStream(fileName,FileMode.Open,FileAccess.Read)))
            {
                vertices = (PositionNormalVertex[])modelParser.ParseModel(VertexFormat.PositionNormal, file);
            }
        }


        public Graph3DModel(Stream stream, ModelFormat modelFmt)
        {
            IModelParser modelParser = null;
            transform = Matrix.Identity;
            switch (modelFmt)
            {
                case ModelFormat.PLY:
                    modelParser = new PLYParser();
                    break;
                default:
                    throw new ArgumentException("Invalid model format.");
            }

            if (modelParser == null)
            {
                throw new ArgumentException("Invalid model format.");
            }

            // Disposing the StreamReader also closes the passed stream, so the caller cannot reuse
            // it afterwards.
            using (StreamReader file = new StreamReader(stream))
            {
                vertices = (PositionNormalVertex[])modelParser.ParseModel(VertexFormat.PositionNormal, file);
            }
        }

        /// <summary>
        /// Copies positions only and drops the normals, giving every vertex the same color; with no
        /// vertices an empty array is returned.
        /// </summary>
        public PositionColorVertex[] GetPositionColorVertices(Color color)
        {
            if (vertices == null || vertices.Length == 0)
            {
                return new PositionColorVertex[0];
            }
            PositionColorVertex[] pc = new PositionColorVertex[vertices.Length];
            uint c = (uint)color.ToArgb();
            for (int i = 0; i < vertices.Length; i++)
            {
                pc[i] = new PositionColorVertex() { x = vertices[i].x, y = vertices[i].y, z = vertices[i].z, Color = c };
            }
            return pc;
        }

        /// <summary>
        /// Undoes all Translate, Rotate and Scale calls made since construction or the last reset.
        /// </summary>
        public void ResetTransform()
        {
            transform = SlimDX.Matrix.Identity;
        }

        /// <summary>
        /// Each call multiplies the new matrix on the right of the current transform. Under
        /// Direct3D's row-vector convention it therefore takes effect after the earlier ones, so
        /// RotateZ followed by Translate spins about the origin and then moves.
        /// </summary>
        public void Translate(float transX, float transY, float transZ)
        {
            transform = Matrix.Multiply(transform,SlimDX.Matrix.Translation(transX,transY,transZ));
        }
        
        public void RotateX(float radians)
        {
            transform = Matrix.Multiply(transform, SlimDX.Matrix.RotationX(radians));
        }
        
        public void RotateY(float radians)
        {
            transform = Matrix.Multiply(transform, SlimDX.Matrix.RotationY(radians));
        }
        
        public void RotateZ(float radians)
        {
            transform = Matrix.Multiply(transform, SlimDX.Matrix.RotationZ(radians));
        }
        
        public void Scale(float x, float y, float z)
        {
            transform = Matrix.Multiply(transform, SlimDX.Matrix.Scaling(x, y, z));
        }
    }
}
