// Stand-in for SlimDX (Direct3D 9): draws nothing. The enumerations the program names, with
// Direct3D 9's values.
using System;

namespace SlimDX.Direct3D9
{
    [Flags]
    public enum VertexFormat
    {
        Position = 0x2,
        Normal = 0x10,
        PointSize = 0x20,
        Diffuse = 0x40,
        PositionNormal = Position | Normal
    }

    public enum PrimitiveType { LineStrip = 3, TriangleList = 4 }

    public enum FontQuality { ClearType = 5 }

    public enum FontWeight { Normal = 400, Bold = 700 }

    public enum CharacterSet { Default = 1 }

    public enum Precision { Default = 0 }

    [Flags]
    public enum PitchAndFamily { Default = 0 }

    [Flags]
    public enum DrawTextFormat { Left = 0, Right = 0x2 }

    [Flags]
    public enum SpriteFlags { AlphaBlend = 0x10 }

    public enum ImageFileFormat { Bmp = 0, Jpg = 1, Png = 3 }

    public enum Format { A8R8G8B8 = 21, X8R8G8B8 = 22, D16 = 80 }

    [Flags]
    public enum Usage { WriteOnly = 0x8 }

    public enum Pool { Default = 0 }

    [Flags]
    public enum LockFlags { None = 0 }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }

    [Flags]
    public enum CreateFlags
    {
        FpuPreserve = 0x2,
        Multithreaded = 0x4,
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProcessing = 0x40
    }

    public enum MultisampleType { None = 0, NonMaskable = 1 }

    public enum PresentInterval { Immediate = unchecked((int)0x80000000) }

    public enum SwapEffect { Discard = 1 }

    public enum DeviceType { Hardware = 1 }

    public enum TransformState { View = 2, World = 256 }

    /// <summary>
    /// Only these render states exist, so other SlimDX members will not compile against this
    /// enumeration.
    /// </summary>
    public enum RenderState
    {
        ZEnable = 7,
        SourceBlend = 19,
        DestinationBlend = 20,
        CullMode = 22,
        AlphaBlendEnable = 27,
        SpecularEnable = 29,
        Lighting = 137,
        Ambient = 139,
        LocalViewer = 142,
        NormalizeNormals = 143,
        EmissiveMaterialSource = 148
    }

    public enum Cull { Counterclockwise = 3 }

    public enum ColorSource { Material = 0, Color1 = 1 }

    public enum Blend { SourceAlpha = 5, InverseSourceAlpha = 6 }

    public enum LightType { Point = 1 }

    [Flags]
    public enum Caps3 { CopyToSystemMemory = 0x200 }
}
