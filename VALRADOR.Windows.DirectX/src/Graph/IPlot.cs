/*
 * Extends a function with what a Direct3D renderer needs to draw it: a vertex buffer and its
 * layout, a line count, axis choices, and a settable flag marking when points must be recomputed
 * for an x span.
 */
#region using
using System;
using System.Windows.Forms;
using SlimDX.Direct3D9;
#endregion

namespace VALRADOR.Windows.DirectX.Graph
{
    public interface IPlot : IFunction
    {
        bool                Visible             { get; }
        Int32               VertexSize          { get; }

        VertexFormat        VertexFormat        { get; }
        VertexBuffer        VertexBuffer        { get; }

        Int32               NumLines            { get; }
        bool                UseXAxis2           { get; }
        bool                UseYAxis2           { get; }
        bool                ComputePointsNeeded { get; set; }

        /// <summary>
        /// Creating and destroying the buffer both take the device, so they pair with its lifetime.
        /// </summary>
        void AllocateD3DBuffer  (Device d3dDevice);
        void DestroyD3DBuffer   (Device d3dDevice);

        void ComputePoints      (Span xSpan);
    }

    public delegate void SpanChangeEventHandler(Span sender, SpanEventArgs args);
}
