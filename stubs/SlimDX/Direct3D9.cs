// Stand-in for SlimDX (Direct3D 9): draws nothing. Every device call succeeds and keeps only the
// state the program reads back; buffers hold their bytes; a captured frame is a blank image of
// the back buffer's size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SlimDX.Direct3D9
{
    public static class ResultCode
    {
        public static Result Success
        {
            get { return new Result(0); }
        }

        public static Result Failure
        {
            get { return new Result(unchecked((int)0x80004005)); }
        }

        public static Result DeviceNotReset
        {
            get { return new Result(unchecked((int)0x88760869)); }
        }
    }

    public class Direct3D9Exception : SlimDXException
    {
        public Direct3D9Exception(string message)
            : base(message)
        {
            ResultCode = SlimDX.Direct3D9.ResultCode.Failure;
        }
    }

    public class Direct3D : ComObject
    {
        public DisplayMode GetAdapterDisplayMode(int adapter)
        {
            // Only the format is filled in, fixed at X8R8G8B8 whatever the adapter; Direct3D
            // reports the adapter's current display mode.
            return new DisplayMode { Format = Format.X8R8G8B8 };
        }

        /// <summary>Only the plain (non-multisampled) type is supported.</summary>
        public bool CheckDeviceMultisampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultisampleType multisampleType, out int qualityLevels)
        {
            // Accepts only MultisampleType.None, with one quality level, on any adapter; Direct3D
            // asks the driver, so real hardware may accept other types.
            qualityLevels = 1;
            return multisampleType == MultisampleType.None;
        }
    }

    public struct DisplayMode
    {
        public Format Format { get; set; }
    }

    public class PresentParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public int BackBufferCount { get; set; }
        public Format BackBufferFormat { get; set; }
        public MultisampleType Multisample { get; set; }
        public int MultisampleQuality { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public bool Windowed { get; set; }
        public PresentInterval PresentationInterval { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public Format AutoDepthStencilFormat { get; set; }
    }

    public class Capabilities
    {
        public Caps3 Caps3 { get; internal set; }
    }

    public class Device : ComObject
    {
        private readonly Dictionary<TransformState, Matrix> transforms = new Dictionary<TransformState, Matrix>();
        private readonly Dictionary<RenderState, int> renderStates = new Dictionary<RenderState, int>();
        private PresentParameters parameters;

        public Device(Direct3D direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, params PresentParameters[] presentParameters)
        {
            // The adapter, device type, window handle and flags are ignored and no device is
            // created; Direct3D fails when it cannot create one.
            parameters = presentParameters[0];
            // Caps3 stays 0, so CopyToSystemMemory is never reported.
            Capabilities = new Capabilities();
        }

        public Capabilities Capabilities { get; private set; }

        public Material Material { get; set; }

        public VertexFormat VertexFormat { get; set; }

        public Result TestCooperativeLevel()
        {
            // Always succeeds, so a lost device is never signalled; Direct3D reports a lost or
            // not-reset device, for example after a display mode change.
            return ResultCode.Success;
        }

        public Result Reset(params PresentParameters[] presentParameters)
        {
            // Only keeps the new parameters for GetBackBuffer; Direct3D fails a reset while
            // default-pool resources are still alive.
            parameters = presentParameters[0];
            return ResultCode.Success;
        }

        public Result Clear(ClearFlags clearFlags, Color4 color, float zdepth, int stencil)
        {
            return ResultCode.Success;
        }

        public Result BeginScene()
        {
            return ResultCode.Success;
        }

        public Result EndScene()
        {
            return ResultCode.Success;
        }

        public Result Present()
        {
            return ResultCode.Success;
        }

        public Matrix GetTransform(TransformState state)
        {
            Matrix value;
            return transforms.TryGetValue(state, out value) ? value : Matrix.Identity;
        }

        public Result SetTransform(TransformState state, Matrix value)
        {
            transforms[state] = value;
            return ResultCode.Success;
        }

        public Result SetRenderState(RenderState state, int value)
        {
            renderStates[state] = value;
            return ResultCode.Success;
        }

        public Result SetRenderState(RenderState state, bool value)
        {
            return SetRenderState(state, value ? 1 : 0);
        }

        public Result SetRenderState<T>(RenderState state, T value) where T : struct
        {
            return SetRenderState(state, Convert.ToInt32(value));
        }

        public int GetRenderState(RenderState state)
        {
            int value;
            // A state never set reads 0 here; Direct3D starts several at other values, such as
            // Lighting on and CullMode counterclockwise (3).
            return renderStates.TryGetValue(state, out value) ? value : 0;
        }

        public Result SetLight(int index, Light light)
        {
            return ResultCode.Success;
        }

        public Result EnableLight(int index, bool enable)
        {
            return ResultCode.Success;
        }

        public Result SetStreamSource(int stream, VertexBuffer vertexBuffer, int offsetInBytes, int stride)
        {
            return ResultCode.Success;
        }

        public Result DrawPrimitives(PrimitiveType primitiveType, int startIndex, int primitiveCount)
        {
            return ResultCode.Success;
        }

        public Surface GetBackBuffer(int swapChain, int backBuffer)
        {
            // Both sides are raised to at least 1 because Bitmap rejects a size of 0; Direct3D
            // returns the real back buffer.
            return new Surface(this, Math.Max(parameters.BackBufferWidth, 1), Math.Max(parameters.BackBufferHeight, 1));
        }
    }

    public class Resource : ComObject
    {
        protected Resource(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }
    }

    /// <summary>Holds the bytes of its size.</summary>
    public class VertexBuffer : Resource
    {
        private readonly byte[] bytes;

        public VertexBuffer(Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool)
            : base(device)
        {
            bytes = new byte[sizeInBytes];
        }

        /// <summary>A stream over the bytes from offset; a size of 0 means to the end.</summary>
        public DataStream Lock(int offset, int size, LockFlags flags)
        {
            return new DataStream(bytes, offset, size == 0 ? bytes.Length - offset : size);
        }

        public Result Unlock()
        {
            return ResultCode.Success;
        }
    }

    /// <summary>A back buffer: blank, of its size.</summary>
    public class Surface : Resource
    {
        internal Surface(Device device, int width, int height)
            : base(device)
        {
            Width = width;
            Height = height;
        }

        internal int Width { get; private set; }

        internal int Height { get; private set; }

        public static DataStream ToStream(Surface surface, ImageFileFormat format)
        {
            var stream = new MemoryStream();
            // The image is a blank bitmap of the surface's size, not the rendered frame.
            using (var bitmap = new Bitmap(surface.Width, surface.Height))
            {
                bitmap.Save(stream, GetFormat(format));
            }
            return new DataStream(stream.ToArray());
        }

        public static Result ToFile(Surface surface, string fileName, ImageFileFormat format)
        {
            using (var bitmap = new Bitmap(surface.Width, surface.Height))
            {
                bitmap.Save(fileName, GetFormat(format));
            }
            return ResultCode.Success;
        }

        private static ImageFormat GetFormat(ImageFileFormat format)
        {
            switch (format)
            {
                case ImageFileFormat.Jpg: return ImageFormat.Jpeg;
                case ImageFileFormat.Png: return ImageFormat.Png;
                default: return ImageFormat.Bmp;
            }
        }
    }

    public class Sprite : ComObject
    {
        public Sprite(Device device)
        {
        }

        public Result Begin(SpriteFlags flags)
        {
            return ResultCode.Success;
        }

        public Result End()
        {
            return ResultCode.Success;
        }

        public Result OnLostDevice()
        {
            return ResultCode.Success;
        }

        public Result OnResetDevice()
        {
            return ResultCode.Success;
        }
    }

    public class Line : ComObject
    {
        public Line(Device device)
        {
        }

        public Result Begin()
        {
            return ResultCode.Success;
        }

        public Result End()
        {
            return ResultCode.Success;
        }

        public Result DrawTransformed(Vector3[] vertices, Matrix transform, Color4 color)
        {
            return ResultCode.Success;
        }

        public Result OnLostDevice()
        {
            return ResultCode.Success;
        }

        public Result OnResetDevice()
        {
            return ResultCode.Success;
        }
    }

    /// <summary>Measures text with the System.Drawing font it stands for; draws nothing.</summary>
    public class Font : ComObject
    {
        private readonly System.Drawing.Font font;

        public Font(Device device, int height, int width, FontWeight weight, int mipLevels, bool isItalic, CharacterSet characterSet, Precision outputPrecision, FontQuality quality, PitchAndFamily pitchAndFamily, string faceName)
        {
            var style = (weight >= FontWeight.Bold ? FontStyle.Bold : FontStyle.Regular) | (isItalic ? FontStyle.Italic : FontStyle.Regular);
            font = new System.Drawing.Font(faceName, Math.Max(height, 1), style, GraphicsUnit.Pixel);
        }

        public Font(Device device, System.Drawing.Font font)
        {
            this.font = font;
        }

        public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format)
        {
            // The text is measured with GDI through TextRenderer, and the sprite and format are
            // ignored, so sizes can differ from Direct3D's font.
            Size size = System.Windows.Forms.TextRenderer.MeasureText(text, font);
            return new Rectangle(0, 0, size.Width, size.Height);
        }

        /// <summary>Returns the height of the text, as Direct3D does.</summary>
        public int DrawString(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, int color)
        {
            // Draws nothing; the rectangle, format and colour are ignored.
            return MeasureString(sprite, text, format).Height;
        }

        public Result OnLostDevice()
        {
            return ResultCode.Success;
        }

        public Result OnResetDevice()
        {
            return ResultCode.Success;
        }
    }

    public struct Light
    {
        public LightType Type { get; set; }
        public Color4 Ambient { get; set; }
        public Color4 Diffuse { get; set; }
        public Color4 Specular { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
        public float Range { get; set; }
        public float Attenuation0 { get; set; }
        public float Attenuation1 { get; set; }
        public float Attenuation2 { get; set; }
    }

    public struct Material
    {
        public Color4 Ambient { get; set; }
        public Color4 Diffuse { get; set; }
        public Color4 Specular { get; set; }
        public Color4 Emissive { get; set; }
        public float Power { get; set; }
    }
}
