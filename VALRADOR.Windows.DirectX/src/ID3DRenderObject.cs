/*
 * Contract for objects drawn by a Direct3D 9 host: they are told of each stage of the device's
 * life and of each render pass, and they receive the host's Windows Forms mouse events.
 */
#region using
using System.Windows.Forms;
using SlimDX.Direct3D9;
#endregion

namespace VALRADOR.Windows.DirectX
{
    public interface ID3DRenderObject
    {
        #region Methods
        void OnDeviceCreated        (Device d3dDevice);
        void OnDeviceDisposed       (Device d3dDevice);
        void OnDeviceDisposing      (Device d3dDevice);
        void OnDeviceReInitializing (Device d3dDevice);
        void OnDeviceReInitialized  (Device d3dDevice);
        void OnRender               (Device d3dDevice);

        void OnMouseDown            (MouseEventArgs args);
        void OnMouseUp              (MouseEventArgs args);
        void OnMouseMove            (MouseEventArgs args);
        void OnMouseClick           (MouseEventArgs args);
        void OnMouseDoubleClick     (MouseEventArgs args);
        #endregion
    }
}
