#region using
#endregion

namespace VALRADOR.Windows.DirectX.Direct3D9
{
   #region D3DStatusCode
   /// <summary>
   /// Backed by uint because the error codes have bit 31 set and exceed Int32.MaxValue, so cast an
   /// HRESULT to uint before comparing it with these members. Members are not in numeric order.
   /// </summary>
   public enum D3DStatusCode : uint
   {
      /// <summary>
      /// HRESULT success is any value with bit 31 clear, not only zero, so success codes such as
      /// S_PRESENT_OCCLUDED are not equal to D3D_OK.
      /// </summary>
      D3D_OK                              = 0x000000,

      D3DERR_WRONGTEXTUREFORMAT           = 0x88760818,

   /*
      The color operation in the Microsoft Direct3D driver specified
      through a call to the ValidateDevice method is not supported.
   */
      D3DERR_UNSUPPORTEDCOLOROPERATION    = 0x88760819,       // Operation not supported

   /*
      The color argument in the Direct3D driver specified through a call
      to the ValidateDevice method is not supported.
   */
      D3DERR_UNSUPPORTEDCOLORARG          = 0x8876081a,
   
   /*
      The alpha operation in the Direct3D driver specified through a call
      to the ValidateDevice method is not supported.
   */
      D3DERR_UNSUPPORTEDALPHAOPERATION    = 0x8876081b,
   
   /*
      The alpha argument in the Direct3D driver specified through a call
      to a method is not supported.
   */
      D3DERR_UNSUPPORTEDALPHAARG          = 0x8876081c,
   
   /*
      The application has requested more texture-filtering operations
      than the Direct3D driver can support.
   */
      D3DERR_TOOMANYOPERATIONS            = 0x8876081d,
   
   /*
      There is a conflict in the texture-filtering operations requested
      by the application for the Direct3D driver.
   */
      D3DERR_CONFLICTINGTEXTUREFILTER     = 0x8876081e,
   
   /*
      A certain factor value is not supported; for example, the device
      does not support the requested source blend factor.
   */
      D3DERR_UNSUPPORTEDFACTORVALUE       = 0x8876081f,

   /*
      There is a conflict in the states set in the current application
      for the Direct3D driver.
   */
      D3DERR_CONFLICTINGRENDERSTATE       = 0x88760821,

   /*
      The Direct3D driver does not support the given texture filter.
   */
      D3DERR_UNSUPPORTEDTEXTUREFILTER     = 0x88760822,

   /*
      There is a conflict in the palettes set for this Direct3D driver.
   */
      D3DERR_CONFLICTINGTEXTUREPALETTE    = 0x88760826,

   /*
      An internal driver error occurred and has caused the program to stop.
   */
      D3DERR_DRIVERINTERNALERROR          = 0x88760827,

   /*
      The requested item was not found, for example when querying an
      index buffer that does not exist.
   */
      D3DERR_NOTFOUND                     = 0x88760866,

   /*
      More data is available than the specified buffer size can hold.
   */
      D3DERR_MOREDATA                     = 0x88760867,

   /*
      The device has been lost and cannot be reset currently.
   */
      D3DERR_DEVICELOST                   = 0x88760868,

   /*
      The device has been lost but can be reset at this time.
   */
      D3DERR_DEVICENOTRESET               = 0x88760869,

   /*
      Returned by the CreateQuery and GetData methods for an unsupported
      query setting. Returned if GetData failed to properly get data from
      the GPU. Also returned by SetPredication to indicate that the resource
      does not support predication.
   */
      D3DERR_NOTAVAILABLE                 = 0x8876086a,

   /*
      Out of VRAM.
   */
      D3DERR_OUTOFVIDEOMEMORY             = 0x8876017c,

   /*
      The device is invalid.
   */
      D3DERR_INVALIDDEVICE                = 0x8876086b,
   /*
      One or more of the parameters passed to the method are incorrect.
   */
      D3DERR_INVALIDCALL                  = 0x8876086c,
       D3DERR_DRIVERINVALIDCALL           = 0x8876086d,

       D3DERR_WASSTILLDRAWING             = 0x8876021c,
       /// <summary>
       /// High word 0x0876 has bit 31 clear, so this is a success code, unlike the 0x8876 members.
       /// </summary>
       D3DOK_NOAUTOGEN                    = 0x0876086f,

   /*
      Device has been removed for a serious problem or driver update.
   */
       D3DERR_DEVICEREMOVED               = 0x88760870,
       /// <summary>
       /// These four also have bit 31 clear: they report success with extra status rather than
       /// failure.
       /// </summary>
       S_NOT_RESIDENT                     = 0x08760875,
       S_RESIDENT_IN_SHARED_MEMORY        = 0x08760876,
       S_PRESENT_MODE_CHANGED             = 0x08760877,
       S_PRESENT_OCCLUDED                 = 0x08760878,
       D3DERR_DEVICEHUNG                  = 0x88760874,
       D3DERR_UNSUPPORTEDOVERLAY          = 0x8876087b,
       D3DERR_UNSUPPORTEDOVERLAYFORMAT    = 0x8876087c,
       D3DERR_CANNOTPROTECTCONTENT        = 0x8876087d,
       D3DERR_UNSUPPORTEDCRYPTO           = 0x8876087e,
       D3DERR_PRESENT_STATISTICS_DISJOINT = 0x88760884,
   }
   #endregion
}
