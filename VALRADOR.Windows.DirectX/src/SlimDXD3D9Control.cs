using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

using SlimDX;
using SlimDX.Direct3D9;
using CapFormat = SlimDX.Direct3D9.Format;


using VALRADOR.Windows.DirectX.Direct3D9;

namespace VALRADOR.Windows.DirectX
{
    /// <summary>
    /// An implementation of SlimDX Direct3D9 rendering to an Windows Forms UserControl.
    /// </summary>
    public class SlimDXD3D9Control : UserControl
    {
        #region Static Fields and Properties
        /// <summary>
        /// The Direct3D interface.  Will not be a null reference when the designer is loaded.
        /// </summary>
        private static Direct3D d3d;
        /// <summary>
        /// The Direct3D interface.  Will not be a null reference when the designer is loaded.
        /// </summary>
        public static Direct3D Direct3D
        {
            get
            {
                // Fetched lazily, because the constructor leaves d3d null in design mode.
                if (d3d == null)
                    d3d = D3D9Constants.Instance.Direct3D;
                return d3d;
            }
        }
        #endregion Static Fields and Properties

        #region Fields and Properties

        /// <summary>
        /// The Direct3D device interface.  Will be a null reference until 
        /// <see cref="InitD3DDevice" /> is called.
        /// </summary>
        protected Device d3dDevice;
        /// <summary>
        /// The Direct3D device interface.  Will be a null reference until 
        /// <see cref="InitD3DDevice" /> is called.
        /// </summary>
        public Device D3DDevice { get { return d3dDevice; } }

        /// <summary>
        /// The Direct3D device presentation parameters.  Will be a null reference until 
        /// <see cref="InitD3DDevice" /> is called.
        /// </summary>
        private PresentParameters d3dpp;
        /// <summary>
        /// The number of anti-aliasing samples requested.
        /// Defaults to the maximum supported number of samples.
        /// </summary>
        private int aaLevel;
        /// <summary>
        /// The number of anti-aliasing samples requested.
        /// Defaults to the maximum supported number of samples.
        /// </summary>
        public int AntiAliasingLevel
        {
            get { return aaLevel; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Anti-Aliasing level must be greater than or equal to 0.");
                // Before the device exists the level is only stored; InitD3DDevice applies it
                // later.
                if (d3dDevice == null)
                    aaLevel = value;
                else
                {
                    // A level above the supported maximum is refused here, through
                    // EffectiveAntiAliasingLevel, and the old level kept, before the device is
                    // reset with it.
                    int oldLevel = aaLevel;
                    aaLevel = value;
                    try
                    {
                        _ = EffectiveAntiAliasingLevel;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        aaLevel = oldLevel;
                        throw;
                    }
                    ReInitD3DDevice();
                }
            }
        }
        /// <summary>
        /// The number of anti-aliasing samples requested, or 0 if no anti-aliasing
        /// is supported.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the <see cref="AntiAliasingLevel"/> property
        /// is set to a value higher than the maximum supported number of samples.</exception>
        public int EffectiveAntiAliasingLevel
        {
            get
            {
                int maxSamples = AvailableAntiAliasingLevels;
                if (maxSamples <= 0)
                    return 0;

                // int.MaxValue is the "use the highest supported level" value set by the
                // constructor. For example, if 4 quality levels are available, the usable levels
                // are 0 to 3, so this returns 3, and an explicit level of 4 throws below.
                if (aaLevel == int.MaxValue)
                {
                    if (maxSamples > 0)
                        return maxSamples - 1;
                    return 0;
                }
                else if (aaLevel >= maxSamples)
                    throw new ArgumentOutOfRangeException("Anti-Aliasing level set to " + aaLevel + " but " + (maxSamples - 1) + 
                        " is the highest supported level.");
                return aaLevel;

            }
        }

        /// <summary>
        /// The number of anti-aliasing samples supported, or 0 if no anti-aliasing support,
        /// or -1 if Direct3D is not enabled (call <see cref="InitD3DDevice"/> first).
        /// </summary>
        public int AvailableAntiAliasingLevels
        {
            get
            {
                if (d3d == null)
                    return -1;
                
                int quals;
                // The multisample check uses the default adapter and its current display-mode format
                // in windowed mode. This matches how the device is created, so the count applies to
                // this control's back buffer.
                DisplayMode mode = d3d.GetAdapterDisplayMode(D3D9Constants.D3DADAPTER_DEFAULT);
                d3d.CheckDeviceMultisampleType(
                    D3D9Constants.D3DADAPTER_DEFAULT,
                    DeviceType.Hardware,
                    mode.Format,
                    true,
                    MultisampleType.NonMaskable,
                    out quals);
                return quals;
            }
        }

        /// <summary>
        /// Determines if the render loop is active.
        /// </summary>
        private bool renderLoopRunning;
        /// <summary>
        /// Determines if the render loop is active.
        /// </summary>
        public bool RenderLoopRunning { get { return renderLoopRunning; } }
        /// <summary>
        /// Stopwatch for measuring render time and ensuring the FPS doesn't go over <see cref="MaxFPS" />.
        /// </summary>
        private Stopwatch sw;
        /// <summary>
        /// The max FPS that rendering should occur at.  Defaults to 30.
        /// </summary>
        private int maxFPS;
        /// <summary>
        /// The max FPS that rendering should occur at.  Defaults to 30.  Values less than
        /// or equal to 0 are ignored.
        /// </summary>
        public int MaxFPS
        {
            get { return maxFPS; }
            set
            {
                // Ignoring non-positive values also keeps 1000 / maxFPS in the render loop from
                // dividing by zero.
                if (value > 0)
                    maxFPS = value;
            }
        }
        /// <summary>
        /// The thread that Direct3D rendering occurs on.
        /// </summary>
        private Thread renderThread;
        /// <summary>
        /// Whether or not a frame should be rendered from the rendering thread.
        /// </summary>
        private bool doRender = true;
        /// <summary>
        /// Whether rendering is animated.  Setting this property to a value
        /// of true will turn on continuous rendering as opposed to 
        /// rendering only on a resize or when <see cref="DoRender"/> is called.
        /// </summary>
        protected virtual bool Animate
        {
            get { return animate; }
            set 
            { 
                // Turning animation off does not render; the loop simply stops redrawing after its
                // current wait.
                animate = value;
                if (animate)
                    DoRender();
            }
        }
        /// <summary>
        /// Whether rendering is animated.  Usually the <see cref="Animate"/> property
        /// is used to set this variable; a derived class may override the 
        /// <see cref="Animate"/> property to control it.
        /// </summary>
        private bool animate = false;
        /// <summary>
        /// Whether or not any animated objects allow animation.  If set to false,
        /// the rendering will not be animated regardless of how <see cref="Animate"/> is set.
        /// </summary>
        private bool allowAnimation = true;
        /// <summary>
        /// Whether rendering is currently animated.  A derived class may override this
        /// value to return true in cases where rendering is being super-ceded.
        /// </summary>
        public virtual bool Animating { get { return Animate && allowAnimation; } }
        /// <summary>
        /// Whether or not any animated objects allow animation.  If set to false,
        /// the rendering will not be animated regardless of how <see cref="Animate"/> is set.
        /// </summary>
        public bool AllowAnimation
        {
            get { return allowAnimation; }
            set
            {
                // A render is requested only on a change, which wakes the loop so it re-reads the
                // flag.
                if (allowAnimation != value)
                {
                    allowAnimation = value;
                    DoRender();
                }
            }
        }
        
        /// <summary>
        /// Objects that need to animate due to the use of other objects.  For example,
        /// if two SlimDXD3D9Control renderers are present on a form and share animation
        /// and render together, each one could track the other's animator objects so
        /// that both controls are updated whenever one of them is animated.
        /// </summary>
        private List<object> animatedObjects;
        /// <summary>
        /// Used to protect rendering performed in response to rendering events.
        /// </summary>
        private AutoResetEvent renderWaitEvent = null;
        #endregion Fields and Properties

        #region Constructors and Initialization / Disposal

        /// <summary>
        /// Constructor.
        /// </summary>
        public SlimDXD3D9Control()
        {
            // d3d is static and shared by all instances. It is cleared here and refilled only
            // outside design mode, which leaves AvailableAntiAliasingLevels at -1 in the designer.
            d3d = null;
            d3dDevice = null;
            // Sentinel meaning "highest supported level"; see EffectiveAntiAliasingLevel.
            aaLevel = int.MaxValue;

            renderLoopRunning = false;
            sw = new Stopwatch();
            maxFPS = 30;

            InitializeComponent();

            if (!this.DesignMode)
                d3d = D3D9Constants.Instance.Direct3D;

            renderThread = null;
            renderWaitEvent = new AutoResetEvent(false);
            animatedObjects = new List<object>();
            animate = false;
            allowAnimation = true;
        }

        /// <summary>
        /// Meant to be invoked by the render thread.
        /// </summary>
        private delegate Result D3DRenderFrameDel();
        /// <summary>
        /// Meant to be invoked by the render thread.
        /// </summary>
        private delegate Result ReInitDel();
        /// <summary>
        /// Resize event, propagated to Direct3D device.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // d3dpp is null until InitD3DDevice runs. A zero-sized client area, for example while
            // minimized, is skipped so the last valid back-buffer size is kept.
            if (d3dpp == null || this.ClientRectangle.Width < 1 || this.ClientRectangle.Height < 1)
                return;

            d3dpp.BackBufferHeight = this.ClientRectangle.Height;
            d3dpp.BackBufferWidth = this.ClientRectangle.Width;

            ReInitD3DDevice();
            
            // Redraws at once on the UI thread so the resized surface does not stay blank until
            // the next loop tick.
            if (renderLoopRunning)
                renderFrame();
        }

        /// <summary>
        /// Mouse down event, set focus so keyboard events fire.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Focus is taken on click because the control is otherwise not focused, and keyboard
            // events would not arrive.
            this.Focus();
        }

        /// <summary>
        /// Prevent the background from erasing, SlimDX does it.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Initializes Direct3D and creates the Direct3D device.  Direct3D must be not already initialized.
        /// </summary>
        public virtual void InitD3DDevice()
        {
            if (d3d == null)
                d3d = D3D9Constants.Instance.Direct3D;

            if (d3dDevice != null)
                throw new InvalidOperationException("Direct3D device is already initialized.");

            d3dpp = new PresentParameters();
            d3dpp.AutoDepthStencilFormat = CapFormat.D16;
            d3dpp.DeviceWindowHandle = this.Handle;
            d3dpp.EnableAutoDepthStencil = true;
            d3dpp.BackBufferWidth = this.ClientRectangle.Width;
            d3dpp.BackBufferHeight = this.ClientRectangle.Height;
            d3dpp.BackBufferCount = 1;
            d3dpp.BackBufferFormat = CapFormat.A8R8G8B8;
            // Reading EffectiveAntiAliasingLevel can throw here, before any device exists, if
            // AntiAliasingLevel is set above the supported maximum.
            d3dpp.MultisampleQuality = EffectiveAntiAliasingLevel;
            // Immediate presentation does not wait for vertical sync; the frame rate is limited
            // only by MaxFPS.
            d3dpp.PresentationInterval = PresentInterval.Immediate;
            d3dpp.SwapEffect = SwapEffect.Discard;
            d3dpp.Windowed = true;


            // Multisampling is switched off entirely at quality 0. Discard is the only swap effect
            // Direct3D 9 accepts with multisampling, so SwapEffect must stay Discard while this
            // can be NonMaskable.
            if (d3dpp.MultisampleQuality > 0)
                d3dpp.Multisample = MultisampleType.NonMaskable;
            else
                d3dpp.Multisample = MultisampleType.None;

            try
            {
                // FpuPreserve keeps Direct3D from lowering the FPU to single precision, which
                // would affect double arithmetic elsewhere in the process. Multithreaded makes
                // Direct3D serialize calls on the device.
                d3dDevice = new Device(
                    d3d,
                    D3D9Constants.D3DADAPTER_DEFAULT,
                    DeviceType.Hardware,
                    this.Handle,
                    CreateFlags.FpuPreserve | CreateFlags.Multithreaded | CreateFlags.HardwareVertexProcessing,
                    d3dpp);
            }
            catch (Exception)
            {
                // Fallback for hardware without vertex processing support. An exception from this
                // second attempt is not caught and propagates to the caller.
                d3dDevice = new Device(
                   d3d,
                   D3D9Constants.D3DADAPTER_DEFAULT,
                   DeviceType.Hardware,
                   this.Handle,
                   CreateFlags.FpuPreserve | CreateFlags.Multithreaded | CreateFlags.SoftwareVertexProcessing,
                   d3dpp);
            }
            
            // Reset returns render states to their defaults, so these three states are set again
            // after every reset in ReInitD3DDevice.
            d3dDevice.SetRenderState(RenderState.Lighting, true);            
            d3dDevice.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
            d3dDevice.SetRenderState(RenderState.ZEnable, true);
            

            OnDeviceCreated();
        }

        /// <summary>
        /// Reinitializes the Direct3D device, preserving all content of the device.
        /// </summary>
        protected virtual Result ReInitD3DDevice()
        {
            if (d3d == null || d3dDevice == null)
                throw new InvalidOperationException("D3D9 Device must be initialized before being reinitialized.");

            // Reset must run on the thread that owns the device window, so calls from the render
            // thread are marshalled to the UI thread and the result is returned through Invoke.
            if (InvokeRequired)
                return (Result)Invoke(new ReInitDel(ReInitD3DDevice));

            Result hr;
            hr = d3dDevice.TestCooperativeLevel();

            // Listeners are notified before Reset so they can release resources held in the
            // default pool; Reset fails while any remain.
            OnDeviceReInitializing();
            try
            {
                d3dpp.MultisampleQuality = EffectiveAntiAliasingLevel;
                if (d3dpp.MultisampleQuality > 0)
                    d3dpp.Multisample = MultisampleType.NonMaskable;
                else
                    d3dpp.Multisample = MultisampleType.None;

                // On failure the method returns early. OnDeviceReInitialized is not raised and the
                // render states are not restored. renderFrame retries on its next frame while the
                // device reports DeviceNotReset.
                hr = d3dDevice.Reset(d3dpp);
                if (hr != ResultCode.Success)
                    return hr;
            }
            catch (Direct3D9Exception ex)
            {
                return ex.ResultCode;
            }

            d3dDevice.SetRenderState(RenderState.Lighting, true);
            d3dDevice.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
            d3dDevice.SetRenderState(RenderState.ZEnable, true);
            
            OnDeviceReInitialized();

            return ResultCode.Success;
        }
        #endregion Constructors and Initialization / Disposal

        #region Fields and Properties
        /// <summary>
        /// The Direct3D Device Created event.  Is raised after the Direct3D device is created 
        /// and initialized via the <see cref="InitD3DDevice"/> method.
        /// </summary>
        public event EventHandler D3DDeviceCreated;
        /// <summary>
        /// Raises the <see cref="D3DDeviceCreated"/> event.
        /// </summary>
        protected virtual void OnDeviceCreated()
        {
            // Handlers always run on the UI thread. The delegate is copied to a local so an
            // unsubscribe between the null check and the call cannot cause a null call.
            if (this.InvokeRequired)
                this.Invoke(new ThreadStart(OnDeviceCreated));
            else
            {
                EventHandler handler = D3DDeviceCreated;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Direct3D Device Disposing event.  Is raised before the Direct3D device is disposed.
        /// </summary>
        public event EventHandler D3DDeviceDisposing;
        /// <summary>
        /// Raises the <see cref="D3DDeviceDisposing"/> event.
        /// </summary>
        protected virtual void OnDeviceDisposing()
        {
            if (this.InvokeRequired)
                this.Invoke(new ThreadStart(OnDeviceDisposing));
            else
            {
                EventHandler handler = D3DDeviceDisposing;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Direct3D Device Disposed event.  Is raised when the device has been disposed.
        /// </summary>
        public event EventHandler D3DDeviceDisposed;
        /// <summary>
        /// Raises the <see cref="D3DDeviceDisposed"/> event.
        /// </summary>
        protected virtual void OnDeviceDisposed()
        {
            if (this.InvokeRequired)
                this.Invoke(new ThreadStart(OnDeviceDisposed));
            else
            {
                EventHandler handler = D3DDeviceDisposed;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Direct3D Device ReInitializing event.  Is raised before the Direct3D device 
        /// is resized during <see cref="ReInitD3DDevice" />.
        /// </summary>
        public event EventHandler D3DDeviceReInitializing;
        /// <summary>
        /// Raises the <see cref="D3DDeviceReInitializing"/> event.
        /// </summary>
        protected virtual void OnDeviceReInitializing()
        {
            if (this.InvokeRequired)
                this.Invoke(new ThreadStart(OnDeviceReInitializing));
            else
            {
                EventHandler handler = D3DDeviceReInitializing;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Direct3D Device ReInitialized event.  Is raised after the Direct3D device 
        /// is resized or reset during <see cref="ReInitD3DDevice" />.
        /// </summary>
        public event EventHandler D3DDeviceReInitialized;
        /// <summary>
        /// Raises the <see cref="D3DDeviceReInitialized"/> event.
        /// </summary>
        protected virtual void OnDeviceReInitialized()
        {
            if (this.InvokeRequired)
                this.Invoke(new ThreadStart(OnDeviceReInitialized));
            else
            {
                EventHandler handler = D3DDeviceReInitialized;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Render event.  Derived classes should not override <see cref="OnRender"/> and instead
        /// hook into this event to do their rendering.
        /// </summary>
        public event EventHandler Rendering;
        /// <summary>
        /// Raises the <see cref="Rendering"/> event.  Derived classes may override if necessary,
        /// but normally they do not and instead hook into the Rendering event.
        /// </summary>
        protected virtual void OnRender()
        {
            // Not marshalled: this runs on whichever thread called renderFrame or CaptureFrame.
            EventHandler handler = Rendering;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disposes of the control and all resources allocated.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Stop rendering thread
            if (renderLoopRunning)
                StopRenderLoop();

            // Dispose of Direct3D
            DisposeDirect3DDevice();

            // Dispose of render event
            if (renderWaitEvent != null)
            {
                renderWaitEvent.Close();
                renderWaitEvent = null;
            }

            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose(disposing);
        }

        private IContainer components;
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Disposes of the Direct3D device.
        /// </summary>
        public virtual void DisposeDirect3DDevice()
        {
            if (d3dDevice == null)
                return;

            // The field is cleared before D3DDeviceDisposed is raised, so listeners see no device.
            // A second call does nothing.
            OnDeviceDisposing();
            d3dDevice.Dispose();
            d3dDevice = null;
            OnDeviceDisposed();
        }

        #endregion Constructors and Initialization / Disposal

        #region Animation and Rendering

        /// <summary>
        /// Adds an animated object to the list of objects that all other 
        /// objects need to be animated whenever the object is animated.  An example
        /// of this would be a control that renders to two Direct3D controls and
        /// they should all be animated if either one is and if the animation 
        /// itself is animated.
        /// </summary>
        /// <param name="animatedObject">The object to indirectly animate.</param>
        public void AddAnimatedObject(object animatedObject)
        {
            lock (animatedObjects)
            {
                bool wasEmpty = animatedObjects.Count == 0;

                if (!animatedObjects.Contains(animatedObject))
                    animatedObjects.Add(animatedObject);

                // Animation turns on only when the first object is added; duplicates are ignored.
                if (wasEmpty)
                    Animate = true;
            }
        }

        /// <summary>
        /// Removes an animated object from the list of objects that all other 
        /// objects need to be animated whenever the object is animated.  See
        /// <see cref="AddAnimatedObject"/> for more information.
        /// </summary>
        /// <param name="animatedObject">The object to indirectly animate.</param>
        public void RemoveAnimatedObject(object animatedObject)
        {
            lock(animatedObjects)
            {
                if (animatedObjects.Contains(animatedObject))
                    animatedObjects.Remove(animatedObject);

                // Removing the last object, or removing from an empty list, turns animation off.
                if (animatedObjects.Count == 0)
                    Animate = false;
            }
        }

        /// <summary>
        /// Starts a thread that renders to the window periodically.
        /// </summary>
        public void StartRenderLoop()
        {
            if (renderLoopRunning)
                return;

            if (d3dDevice == null)
                InitD3DDevice();

            renderLoopRunning = true;

            renderThread = new Thread(runDirect3DRenderLoop);
            renderThread.Name = this.Name + " - Direct3D9 Render Thread";
            // The thread is a foreground thread, so it keeps the process alive until
            // StopRenderLoop clears the flag.
            renderThread.Start();
        }

        /// <summary>
        /// Stops the thread that renders to the window.
        /// </summary>
        public void StopRenderLoop()
        {
            if (!renderLoopRunning)
                return;
            renderLoopRunning = false;

            // The thread is not joined. It ends after its current wait, which can last up to a
            // second unless DoRender signals the event.
            renderThread = null;
        }

        /// <summary>
        /// Asynchronously renders the scene.  If <see cref="Animate"/> is
        /// already true then the scene is automatically rendered on each
        /// animator tick.  Otherwise, setting it to true will start the
        /// automatic rendering.
        /// </summary>
        public void DoRender()
        {
            // The wait event is closed and cleared in Dispose, so no signal is sent after
            // disposal.
            if (IsDisposed)
                return;

            // doRender, set before the event wakes a sleeping loop early, makes it draw a frame
            // even when not animating.
            doRender = true;

            renderWaitEvent.Set();
        }

        /// <summary>
        /// Overridden for painting, forces scene to render.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Painting only signals the render thread; the frame itself is drawn through Invoke.
            DoRender();
        }

        /// <summary>
        /// The thread-safe rendering loop function.
        /// </summary>
        private void runDirect3DRenderLoop()
        {
                // frameTime is computed once per loop start, so a change to MaxFPS takes effect
                // only after the loop is restarted. At the default of 30 FPS this is 1000 / 30 =
                // 33 ms.
                int frameTime = 1000 / maxFPS;

                while (renderLoopRunning)
                {
                    try
                    {
                        sw.Start();

                        if (doRender || (Animate && allowAnimation))
                        {
                            // Invoke blocks until the frame has been drawn on the UI thread, so
                            // the time measured by sw includes the drawing.
                            Invoke(new D3DRenderFrameDel(renderFrame));
                            
                            doRender = false;
                        }

                        // Without animation the thread sleeps up to one second or until DoRender
                        // sets the event.
                        int waitTime = 1000;

                        if (Animate && allowAnimation)
                            waitTime = (int)(frameTime - sw.ElapsedMilliseconds);

                        if (waitTime > 0)
                        {
                            try
                            {
                                renderWaitEvent.WaitOne(waitTime);
                            }
                            catch (ThreadInterruptedException)
                            {
                            }
                        }

                        sw.Reset();
                    }
                    catch (Exception)
                    {
                    }
                }
                
        }

        /// <summary>
        /// The thread-safe actual rendering function.
        /// </summary>
        private Result renderFrame()
        {
            // Frames are drawn only while the loop runs. This covers calls from OnResize and any
            // that were queued before StopRenderLoop.
            if (!renderLoopRunning)
                return ResultCode.Success;

            try
            {
                Result hr;
                hr = d3dDevice.TestCooperativeLevel();

                if (hr == ResultCode.DeviceNotReset)
                    hr = ReInitD3DDevice();

                // Any other failure, such as a lost device that cannot be reset yet, skips the
                // frame; the next frame tries again.
                if (hr != ResultCode.Success)
                    return ResultCode.DeviceNotReset;

                d3dDevice.Clear(ClearFlags.Target | ClearFlags.ZBuffer, new Color4(this.BackColor), 1.0f, 0);

                hr = d3dDevice.BeginScene();
                if (hr != ResultCode.Success)
                    return hr;

                d3dDevice.GetTransform(TransformState.View);

                // Handler exceptions are swallowed so that EndScene and Present always follow a
                // successful BeginScene.
                try
                {
                    OnRender();
                }
                catch (Exception)
                {
                }

                d3dDevice.EndScene();

                d3dDevice.Present();

                return ResultCode.Success;
            }
            catch (Direct3D9Exception)
            {
                return ResultCode.Failure;
            }
        }

        /// <summary>
        /// Captures the current frame and gets it ready to be saved to a file or something.
        /// </summary>
        /// <returns>The current frame of rendering data.  Only valid while the rendering
        /// loop is running, and must be disposed of when no longer used.</returns>
        public CapturedFrame CaptureFrame()
        {
            // The render loop is the only thing that guarantees a device exists here, so capture
            // is refused without it.
            if (d3d == null || d3dDevice == null || !renderLoopRunning)
                throw new InvalidOperationException("Cannot capture frame unless render loop is running.");

            Result hr;
            hr = d3dDevice.TestCooperativeLevel();

            if (hr == ResultCode.DeviceNotReset)
                hr = ReInitD3DDevice();

            if (hr != ResultCode.Success)
                throw new Direct3D9Exception("Unable to capture screenshot.");

            d3dDevice.Clear(ClearFlags.Target | ClearFlags.ZBuffer, new Color4(this.BackColor), 1.0f, 0);

            hr = d3dDevice.BeginScene();
            if (hr != ResultCode.Success)
                throw new Direct3D9Exception("Unable to capture screenshot.");

            d3dDevice.GetTransform(TransformState.View);

            try
            {
                OnRender();
            }
            catch (Exception)
            {
            }

            d3dDevice.EndScene();

            // No Present is issued, so back buffer 0 of swap chain 0 still holds the frame just
            // drawn. This runs on the caller's thread, not through Invoke.
            return new CapturedFrame(d3dDevice.GetBackBuffer(0, 0));
        }

        #endregion Animation and Rendering

        #region Initialization Helpers and Utilities

        /// <summary>
        /// Creates a Slimdx font object from a .Net Windows.Forms.Font.
        /// </summary>
        /// <param name="font">The .Net font object.</param>
        /// <param name="quality">The desired Direct3D font quality.</param>
        /// <returns></returns>
        protected SlimDX.Direct3D9.Font CreateSlimDXFontFromFormsFont(System.Drawing.Font font, FontQuality quality)
        {
            // Requires an existing device. A width of 0 keeps the typeface's own proportions at
            // the font's height.
            return new SlimDX.Direct3D9.Font(
                d3dDevice,
                font.Height,
                0,
                (font.Bold) ? FontWeight.Bold : FontWeight.Normal,
                0,
                font.Italic,
                CharacterSet.Default,
                Precision.Default,
                quality,
                PitchAndFamily.Default,
                font.Name);
        }

        #endregion Initialization Helpers and Utilities
    }
}
