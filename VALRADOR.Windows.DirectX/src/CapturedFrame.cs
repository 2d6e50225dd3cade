/*
 * Wraps one Direct3D9 surface holding a captured frame, owns it, and turns it into an image stream
 * on request. GetStream tries PNG, then BMP; Dispose or the finalizer releases the surface, after
 * which GetStream throws.
 */
#region 1.0.0.200
using System;
using System.IO;

using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX
{
    public class CapturedFrame : IDisposable
    {
        private Surface surface;
        #region Constructor/Destructor
        /// <summary>
        /// A null surface makes construction throw Direct3D9Exception.
        /// </summary>
        internal CapturedFrame(Surface surface)
        {
            this.surface = surface;
            if (surface == null)
            {
                throw new Direct3D9Exception("Surface cannot be null.");
            }
        }

        ~CapturedFrame()
        {
            this.Dispose();
        }
        #endregion Constructor/Destructor

        public Stream GetStream()
        {
            if (surface == null)
            {
                throw new Direct3D9Exception("Surface has been disposed.");
            }
            
            try
            {
                // PNG is tried first, and any exception from that conversion falls through to the
                // BMP attempt.
                return Surface.ToStream(surface, ImageFileFormat.Png);
            }
            catch (Exception)
            {
                try
                {
                    return Surface.ToStream(surface, ImageFileFormat.Bmp);
                }
                catch (Exception ex)
                {
                    // Both formats failed, so the message reports whether the device's Caps3
                    // includes CopyToSystemMemory, and the BMP failure is kept as the inner
                    // exception.
                    throw new NotSupportedException("Supports accelerated copy to system mem: " +
                        ((surface.Device.Capabilities.Caps3 & Caps3.CopyToSystemMemory) != 0).ToString(),
                        ex);
                }
            }
        }

        public void Dispose()
        {
            if (surface != null)
            {
                surface.Dispose();
                // Clearing the field turns repeat calls into no-ops.
                surface = null;
            }
        }
    }
}
#endregion 1.0.0.200
