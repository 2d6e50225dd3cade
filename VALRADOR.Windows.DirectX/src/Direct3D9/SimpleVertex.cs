/*
 * Defines three plain vertex layouts, each paired with a SlimDX VertexFormat constant naming the
 * Direct3D 9 components held by its float and uint fields.
 */
#region using
using System.Drawing;
using SlimDX;
using SlimDX.Direct3D9;
#endregion

namespace VALRADOR.Windows.DirectX.Direct3D9
{
    public struct PositionColorSizeVertex
    {
        public const VertexFormat Format = VertexFormat.Diffuse | VertexFormat.PointSize | VertexFormat.Position;

        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Field order follows the fixed-function layout: position, then point size, then diffuse
        /// colour.
        /// </summary>
        public float PointSize;

        public uint Color;
    }

    public struct PositionColorVertex
    {
        public const VertexFormat Format = VertexFormat.Diffuse | VertexFormat.Position;

        public float x;
        public float y;
        public float z;

        public uint Color;
    }

    public struct PositionNormalVertex
    {
        public const VertexFormat Format = VertexFormat.Normal | VertexFormat.Position;

        public float x;
        public float y;
        public float z;

        public float nx;
        public float ny;
        public float nz;
    }
}
