/*
 * Contract for reading a text model stream into an array of vertices of a requested format.
 */
#region using
using System;
using SlimDX.Direct3D9;
using System.IO;
#endregion

namespace VALRADOR.Windows.DirectX.Models
{
    public interface IModelParser
    {
        #region Methods
        Array ParseModel(VertexFormat format, TextReader reader);
        #endregion
    }
}
