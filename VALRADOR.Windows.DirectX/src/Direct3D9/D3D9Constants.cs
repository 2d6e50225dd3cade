/*
 * Lazily creates one SlimDX Direct3D object and shares it through a single static instance,
 * alongside Direct3D9 constants. The Direct3D property creates the object on first read, and the
 * finalizer disposes it.
 */
#region 1.0.0.193
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Direct3D9
{
    public class D3D9Constants
    {
        /// <summary>
        /// Adapter index 0 is the default display adapter in Direct3D9.
        /// </summary>
        public const int D3DADAPTER_DEFAULT = 0;
        public const uint D3D_STATUS_CODE_PREFIX = 0x08760000;
        /// <summary>
        /// Both prefixes have zero low 16 bits, so ORing in a code such as 0x0001 gives 0x88760001.
        /// </summary>
        public const uint D3D_ERROR_CODE_PREFIX = 0x88760000;

        private Direct3D d3d;

        private static D3D9Constants instance;
        #region Properties
        public Direct3D Direct3D
        {
            get
            {
                // This null check is needed because InitD3D throws if the object already exists.
                if (d3d == null)
                {
                    InitD3D();
                }
                return d3d;
            }
        }

        public static D3D9Constants Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new D3D9Constants();
                }
                return instance;
            }
        }
        #endregion Properties

        #region Constructor/Destructor
        private D3D9Constants() { }

        ~D3D9Constants()
        {
            DisposeDirect3D();
        }
        #endregion Constructor/Destructor

        protected void InitD3D()
        {
            if (d3d != null)
            {
                throw new System.InvalidOperationException("Direct3D is already initialized.");
            }

            d3d = new Direct3D();
        }

        private void DisposeDirect3D()
        {
            if (d3d == null)
            {
                return;
            }

            d3d.Dispose();
            // After disposal, a later read of Direct3D creates a new object.
            d3d = null;
        }
    }
}
#endregion 1.0.0.193
