/*
 * Saves a Direct3D9 surface to a file by translating a System.Drawing ImageFormat into the
 * matching SlimDX file format. The instance owns the surface and releases it in Dispose or the
 * finalizer.
 */
#region 1.0.0.200
using System;
using System.Drawing.Imaging;

using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX
{
    public class DXD3D9FrameCapture : IDisposable
    {
        private Surface surface;
        public DXD3D9FrameCapture(Surface surface)
        {
            this.surface = surface;
        }

        ~DXD3D9FrameCapture()
        {
            this.Dispose();
        }

        public void Save(string fileName, ImageFormat format)
        {
            ImageFileFormat siFormat;
            // Only Bmp, Jpeg and Png are mapped; any other format, such as Gif, throws before a
            // file is written.
            if (format == ImageFormat.Bmp)
            {
                siFormat = ImageFileFormat.Bmp;
            }
            else if (format == ImageFormat.Jpeg)
            {
                siFormat = ImageFileFormat.Jpg;
            }
            else if (format == ImageFormat.Png)
            {
                siFormat = ImageFileFormat.Png;
            }
            else
            {
                throw new ArgumentException("Unsupported image format selected: " +
                    format.ToString());
            }

            Surface.ToFile(surface, fileName, siFormat);
        }

        public void Dispose()
        {
            if (surface != null)
            {
                surface.Dispose();
                // Nulling the field lets Dispose run again, from the caller or the finalizer,
                // without disposing the surface twice.
                surface = null;
            }
        }
    }
}
#endregion 1.0.0.200
