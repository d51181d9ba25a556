/*
 * Draws a volume texture into a Direct3D device bound to a given panel, either as a flat 2D slice
 * quad or, in 3D mode, by ray casting. Setters and mouse handlers push values into the shader
 * effect and call PreRender, which draws a quarter-size preview and marks the image unfinished. A
 * background thread polls about once a second and then redraws at full size. Both threads go
 * through Render(Texture, bool), and the isRendering flag lets only one of them draw at a time. A
 * 3D render may first rebuild front- and back-face maps of a box mesh, then ray casts into an
 * offscreen texture and filters that texture onto the back buffer.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Volumerenderer
{
    /// <summary>
    /// Derives from Panel but draws into the panel handed to the constructor, not into itself.
    /// </summary>
    class Renderer : Panel
    {
        //references to form-elements
        private System.Windows.Forms.Panel d3dPanel;
        
        private Device device;
        
        private Thread autoRenderThread;

        // 1 while a thread renders; taken and given back with Interlocked, so that the UI and
        // the background thread never render at once.
        private int isRendering;
        private PresentParameters presentParams = new PresentParameters();

        /// <summary>
        /// Starts true, so the background loop stays idle until a PreRender clears it.
        /// </summary>
        private bool isFinalRendered = true;

        //mouse-handling
        private bool isMouseDown;
        private float mouseDownX;
        private float mouseDownY;

        //vertexbuffers
        private VertexBuffer vertexBuffer2D;
        private VertexBuffer vertexBuffer3D;
        private Mesh box;

        //shader & textures
        private Effect effect;
        private VolumeTexture volumeTexture;

        private Texture transferTexture;
        private Texture renderTextureFront;
        private Texture renderTextureBack;
        private Texture renderTextureRaycast;
        private Texture renderTextureLowResRaycast;

        //var for finish-rendering
        private Surface renderTargetBackup;

        //shader-parameters
        private float ambientIntensity;
        private float diffuseIntensity;
        private float specularIntensity;
        private float specularSize;
        private float stepSize = 0.005f;
        private float gradientOffset = 1000f;

        //view-parameters
        private bool render3D = false;
        private bool renderPerspective = true;
        private bool finalFiltering = true;
        private bool highQuality = false;
        private Vector3 cameraPos;
        private Matrix matView;
        private Matrix matProjection;
        private Matrix matWorld;

        private float alpha;
        private float beta;
        private float alphaLight = 0.001f;
        private float betaLight = 0.001f;
        /// <summary>
        /// Offset of the 3D camera distance and height of the orthographic view; it starts at 0.
        /// </summary>
        private float zoom = 0f;
        private float slicePos = 0.5f;
        /// <summary>
        /// Width-to-height ratio of the 2D image, set by SetViewingDirection; until then it is 0,
        /// which gives the 2D quad zero width.
        /// </summary>
        private float ratio2D;

        //values regarding the position/ratio of the volumedata
        private float sizeX;
        private float sizeY;
        private float sizeZ;
        private byte viewingDirection = 1;

        public Renderer(Panel d3dPanel)
        {
            this.d3dPanel = d3dPanel;

            // Both catch blocks turn a start-up failure into a plain Exception with readable
            // details, so callers only need to catch Exception.
            try
            {
                InitializeGraphics();
            }
            catch (DirectXException ex)
            {
                throw new Exception("Could not start the rendering-engine.\n\nDetails: " + ex.ErrorString);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not start the rendering-engine.\n\nDetails: " + ex.GetBaseException().Message);
            }

            // Created here but not started; StartRenderThread starts it.
            autoRenderThread = new Thread(new ThreadStart(AutoRenderLoop));

            //set events
            this.d3dPanel.Focus();
            // The handlers sit on the drawing panel, so drags and wheel turns over the image steer
            // the view and the light.
            this.d3dPanel.MouseEnter += new EventHandler(this_MouseEnter);
            this.d3dPanel.MouseDown += new MouseEventHandler(this_MouseDown);
            this.d3dPanel.MouseMove += new MouseEventHandler(this_MouseMove);
            this.d3dPanel.MouseUp += new MouseEventHandler(this_MouseUp);
            this.d3dPanel.MouseWheel += new MouseEventHandler(this_MouseWheel);
        }

        #region methods of the renderer
        public void StartRenderThread()
        {
            // Only an unstarted thread can be started; after a start or an abort the state
            // differs, so later calls do nothing.
            if (autoRenderThread.ThreadState == ThreadState.Unstarted)
                autoRenderThread.Start();
        }

        public void KillRenderThread()
        {
            // Once aborted, the thread is no longer Unstarted, so StartRenderThread cannot bring
            // it back.
            autoRenderThread.Abort();
        }

        public void PreRender(bool recreatePositionMaps)
        {
            isFinalRendered = false; //trigger rerender!
            // The quarter-size target keeps the preview cheap; the background loop then redraws at
            // full size within about a second.
            Render(renderTextureLowResRaycast, recreatePositionMaps);
        }

        public void Render()
        {
            // Full-size render that reuses the current entry and exit maps; the background loop
            // calls this one.
            Render(renderTextureRaycast, false);
        }

        public void Render(bool recreatePositionMaps)
        {
            Render(renderTextureRaycast, recreatePositionMaps);
        }

        private void InitializeGraphics()
        {
            try
            {
                presentParams.Windowed = true;
                presentParams.SwapEffect = SwapEffect.Discard;
                presentParams.EnableAutoDepthStencil = true;
                presentParams.AutoDepthStencilFormat = DepthFormat.D16;

                // Capabilities of the default adapter's hardware device; the check below requires
                // shader model 3.0 for both vertex and pixel shaders.
                Caps caps = Manager.GetDeviceCaps(Manager.Adapters.Default.Adapter, DeviceType.Hardware);

                //check, if graphics card is capable enough
                if ((caps.VertexShaderVersion >= new Version(3, 0)) && (caps.PixelShaderVersion >= new Version(3, 0)))
                {
                    //device-settings
                    CreateFlags flags = CreateFlags.HardwareVertexProcessing;
                    flags |= CreateFlags.PureDevice;

                    //create device
                    device = new Device(Manager.Adapters.Default.Adapter, DeviceType.Hardware, d3dPanel, flags, presentParams);
                    // Every later device reset rebuilds the render targets and sampler state
                    // through this handler.
                    device.DeviceReset += new EventHandler(this.OnResetDevice);

                    //get shader & set effect-file
                    effect = Effect.FromFile(device, @"raycasting.fx", null, "", ShaderFlags.None, null);
                    // The file path is relative, so raycasting.fx is looked up from the working
                    // directory; the starting slice and direction go to the shader before any
                    // render.
                    effect.SetValue("slicePos", slicePos);
                    effect.SetValue("viewingDirection", (int)viewingDirection);
                    effect.Technique = "Transferlookup";

                    // Called by hand because the device already exists; this builds and fills both
                    // vertex buffers.
                    OnCreateDevice(device, null);
                    OnResetDevice(device, null);

                    // Reset raises DeviceReset, so OnResetDevice runs once more and the render
                    // targets are created again.
                    device.Reset(new PresentParameters[1] { presentParams });
                }
                else
                {
                    throw new Exception("You need at least a pixel/vertexshader 3.0 graphics card.");
                }
            }
            catch (DirectXException ex)
            {
                // DirectX errors travel on to the constructor, which adds their ErrorString to the
                // message.
                throw ex;
            }
        }

        private void OnCreateDevice(object sender, EventArgs e)
        {
            Device device = (Device)sender;

            //create 2D & 3D vertexbuffer
            vertexBuffer2D = new VertexBuffer(typeof(CustomVertex.PositionTextured), 4, device, Usage.WriteOnly, CustomVertex.PositionTextured.Format, Pool.Default);
            vertexBuffer3D = new VertexBuffer(typeof(CustomVertex.PositionTextured), 4, device, Usage.WriteOnly, CustomVertex.PositionTextured.Format, Pool.Default);

            // The Created handlers refill the quads whenever Direct3D recreates these default-pool
            // buffers; the direct calls below fill them now.
            vertexBuffer2D.Created += new EventHandler(OnCreateVertexBuffer2D);
            vertexBuffer3D.Created += new EventHandler(OnCreateVertexBuffer3D);

            OnCreateVertexBuffer2D(vertexBuffer2D, null);
            OnCreateVertexBuffer3D(vertexBuffer3D, null);
        }

        private void OnResetDevice(object sender, EventArgs e)
        {
            device.RenderState.Lighting = false;
            device.RenderState.SourceBlend = Blend.InvDestinationAlpha;
            device.RenderState.DestinationBlend = Blend.InvDestinationAlpha;
            device.RenderState.AlphaBlendEnable = true;

            // Sampler filtering is set only here, which is why FinalFiltering resets the device.
            if (this.finalFiltering)
            {
                device.SamplerState[0].MinFilter = TextureFilter.Linear;
                device.SamplerState[0].MagFilter = TextureFilter.Linear;
            }
            else
            {
                device.SamplerState[0].MinFilter = TextureFilter.Point;
                device.SamplerState[0].MagFilter = TextureFilter.Point;
            }

            //create textures for renderpasses
            renderTextureFront = new Texture(device, d3dPanel.Width, d3dPanel.Height, 0, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);
            // Entry and exit maps keep an alpha channel, while the raycast targets use X8R8G8B8
            // without one. All take the panel size at reset time.
            renderTextureBack = new Texture(device, d3dPanel.Width, d3dPanel.Height, 0, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);
            // Full-size raycast target. The quarter-size target after it uses integer division, so
            // an 800x600 panel gives 200x150 and previews shade a sixteenth of the pixels.
            renderTextureRaycast = new Texture(device, d3dPanel.Width, d3dPanel.Height, 0, Usage.RenderTarget, Format.X8R8G8B8, Pool.Default);

            //also create smaller texture for more speed while preparing
            renderTextureLowResRaycast = new Texture(device, d3dPanel.Width / 4, d3dPanel.Height / 4, 0, Usage.RenderTarget, Format.X8R8G8B8, Pool.Default);
        }

        private void OnCreateVertexBuffer2D(object sender, EventArgs e)
        {
            //create vertices for 2D-rendering
            VertexBuffer buffer = (VertexBuffer)sender;
            // The vertices form a triangle strip (0,1,2 then 1,2,3) spanning x in ±ratio2D and y
            // in ±1. With ratio2D 1.5 the quad is 3 wide and 2 high, and texture coordinates run
            // from 0 to 1 across it.
            CustomVertex.PositionTextured[] verts = (CustomVertex.PositionTextured[])buffer.Lock(0, LockFlags.None);

            verts[0] = new CustomVertex.PositionTextured(-1.0f * ratio2D, -1.0f, 0.0f, 0f, 0f);
            verts[1] = new CustomVertex.PositionTextured(1.0f * ratio2D, -1.0f, 0.0f, 1f, 0f);
            verts[2] = new CustomVertex.PositionTextured(-1.0f * ratio2D, 1.0f, 0.0f, 0f, 1f);
            verts[3] = new CustomVertex.PositionTextured(1.0f * ratio2D, 1.0f, 0.0f, 1f, 1f);

            buffer.Unlock();
        }

        private void OnCreateVertexBuffer3D(object sender, EventArgs e)
        {
            //create vertices for 3D-rendering
            VertexBuffer buffer = (VertexBuffer)sender;
            CustomVertex.PositionTextured[] verts = (CustomVertex.PositionTextured[])buffer.Lock(0, LockFlags.None);

            // A fixed 10x10 quad at z 0; the OrthoLH(10, 10) projection in Render makes it cover
            // the whole target exactly.
            verts[0] = new CustomVertex.PositionTextured(-5.0f, -5.0f, 0.0f, 0f, 0f);
            verts[1] = new CustomVertex.PositionTextured(5.0f, -5.0f, 0.0f, 1f, 0f);
            verts[2] = new CustomVertex.PositionTextured(-5.0f, 5.0f, 0.0f, 0f, 1f);
            verts[3] = new CustomVertex.PositionTextured(5.0f, 5.0f, 0.0f, 1f, 1f);

            buffer.Unlock();
        }

        private void SetupMatrices()
        {
            // The float cast keeps the fraction: 800x600 gives 1.333 rather than 1.
            float ratio = (float)d3dPanel.Width / d3dPanel.Height;

            if (!render3D)
            {
                //when 2D rendering is used, use an orthogonal view
                //and also keep the ratio of the image!

                if ((ratio / ratio2D) < 1f)
                {
                    // The camera sits 5 units away and the near plane is 1, so a view volume 0.4
                    // high at the near plane shows 2 units at the quad, its full height. If the
                    // panel is narrower than the image, the else branch widens the volume to 0.4 *
                    // ratio2D. For example, a 400x400 panel with ratio2D 2 gives 0.8x0.8, which
                    // shows 4x4 units around a 4x2 quad with bands above and below.
                    if ((d3dPanel.Width / ratio2D) > d3dPanel.Height)
                        //projection, when camera is turned (H > W)
                        matProjection = Matrix.PerspectiveLH(0.4f * ratio * ratio2D, 0.4f * ratio2D, 1f, 100f);
                    else
                        //simple projection
                        matProjection = Matrix.PerspectiveLH(0.4f * ratio2D, 0.4f / ratio * ratio2D, 1f, 100f);
                }
                else
                {
                    // When the panel is at least as wide as the image, the height stays 0.4 (2
                    // units at the quad) and the width scales by ratio. An 800x400 panel with
                    // ratio2D 1.5 shows 4x2 units around a 3x2 quad.
                    if (d3dPanel.Width > (d3dPanel.Height * ratio2D))
                        //projection, when camera is turned (W > H)
                        matProjection = Matrix.PerspectiveLH(0.4f * ratio, 0.4f,1f, 100f);
                    else
                        //simple projection
                        matProjection = Matrix.PerspectiveLH(0.4f, 0.4f / ratio, 1f, 100f);
                }

                //lock camera
                cameraPos = new Vector3(0f, 0f, 5f);
                // Identity world matrix, so the 2D quad is never rotated by mouse drags.
                matWorld = Matrix.RotationX(0f) * Matrix.RotationY(0f);
            }
            else
            {
                //camera-settings
                //field of view in radians (PI/4 rad = 45 deg)
                cameraPos = new Vector3(0f, 0f, zoom + 2f);

                // Perspective uses a fixed 45 degree field of view, so zoom only moves the camera.
                // Orthographic uses zoom as the view height and zoom * ratio as its width.
                if (renderPerspective)
                    matProjection = Matrix.PerspectiveFovLH((float)Math.PI / 4, ratio, 1f, 100f);
                else
                    matProjection = Matrix.OrthoLH(zoom * ratio, zoom, 1f, 100f);

                // Rotates about X by -alpha, then about Y by -beta, with the angles built up by
                // left drags.
                matWorld = Matrix.RotationX(-alpha) * Matrix.RotationY(-beta);
            }
            //set stuff
            matView = Matrix.LookAtLH(cameraPos, new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f));

            //### set shader-stuff
            device.Transform.View = matView;
            // Fixed-function transforms are set as well, alongside the shader's matrix.
            device.Transform.Projection = matProjection;
            device.Transform.World = matWorld;
        }

        private void AutoRenderLoop()
        {
            while (true)
            {
                // Redraws at full size only after a PreRender has marked the image unfinished.
                if (!isFinalRendered)
                    Render();
                    
                // Joining its own thread cannot end early, so this waits the full second; the loop
                // therefore polls about once a second.
                autoRenderThread.Join(1000);
            }
        }

        /// <summary>
        /// Shared render path for both threads. CompareExchange takes the flag only when it is 0,
        /// so a call that arrives while another render runs returns at once and draws nothing. With
        /// no volume loaded, nothing is drawn either.
        /// </summary>
        private void Render(Texture renderTarget, bool recreatePositionMaps)
        {
            //only start new rendering-step, if old one is finished (no multithreads, please)
            if (volumeTexture != null && Interlocked.CompareExchange(ref isRendering, 1, 0) == 0)
            {
                // Only a pass into the full-size target counts as final; previews keep the
                // background loop refining. Marked before the view is read, so that a change made
                // meanwhile by PreRender clears the mark again and gets refined too.
                if (render3D && renderTarget == renderTextureRaycast)
                    isFinalRendered = true;

                // Recomputes every transform for this render, which also replaces the orthographic
                // projection left behind by the previous 3D pass.
                SetupMatrices();

                effect.SetValue("xViewProjection", matWorld * matView * matProjection);
                // The view rotation alone, without camera or projection, is passed on separately.
                effect.SetValue("viewRotation", Matrix.RotationX(-alpha) * Matrix.RotationY(-beta));

                if (!render3D) //just show background and maybe a slice
                {
                    device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.Black, 1.0f, 0);
                    device.BeginScene();

                    device.VertexFormat = CustomVertex.PositionTextured.Format;
                    // Uses whatever technique is current: Transferlookup after start-up or after
                    // Render3D is switched off.
                    device.SetStreamSource(0, vertexBuffer2D, 0);

                    // Each pass of the technique redraws the same two-triangle strip.
                    int numPasses = effect.Begin(FX.None);
                    for (int p = 0; p < numPasses; p++)
                    {
                        effect.BeginPass(p);
                        device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                        effect.EndPass();
                    }
                    effect.End();

                    device.EndScene();
                    device.Present();
                }
                else //3D-magic
                {
                    // Keeps the back buffer so that it can be restored after the offscreen passes.
                    renderTargetBackup = device.GetRenderTarget(0);

                    // The entry and exit maps depend only on the view and the box. Callers that
                    // change only light or shader values pass false and reuse the last maps, which
                    // stay at full panel size even for previews.
                    if (recreatePositionMaps)
                    {
                        //change shader-technique to generate the depthmaps for the volume
                        effect.Technique = "GenerateDepthmap";

                        //1 pass for backfaces
                        device.RenderState.CullMode = Cull.Clockwise;
                        // Cull.Clockwise drops faces wound clockwise and keeps the back faces of
                        // the box, which are stored as the exit map.
                        RenderIntoSurface(this.renderTextureBack);

                        //1 pass for frontfaces
                        device.RenderState.CullMode = Cull.CounterClockwise;
                        // Leaves culling at CounterClockwise and keeps the front faces, which are
                        // stored as the entry map.
                        RenderIntoSurface(this.renderTextureFront);

                        //set textures for rendering
                        effect.SetValue("tex_entry", this.renderTextureFront);
                        // These handles point at textures from the last reset. A reset builds new
                        // ones, so FinalFiltering and SetDimensions render with true after their
                        // reset.
                        effect.SetValue("tex_exit", this.renderTextureBack);
                    }

                    //3rd pass to get the texture
                    device.SetRenderTarget(0, renderTarget.GetSurfaceLevel(0));
                    // The target is now the low-res or full-size texture chosen by the caller.
                    device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.Black, 1.0f, 0);
                    device.BeginScene();
                    effect.Technique = "Raycast";

                    effect.SetValue("lightRotation", Matrix.RotationX(-alphaLight) * Matrix.RotationY(-betaLight));

                    device.VertexFormat = CustomVertex.PositionTextured.Format;
                    device.SetStreamSource(0, vertexBuffer3D, 0);
                    
                    // Overrides the projection from SetupMatrices. A 10x10 orthographic view maps
                    // the 10x10 quad onto the whole target, so the raycast shader runs once per
                    // target pixel.
                    this.matProjection = Matrix.OrthoLH(10f, 10f, 1.0f, 100f);
                    device.Transform.Projection = this.matProjection;
                    // World is left out of this matrix, so the quad does not turn with the volume.
                    effect.SetValue("xViewProjection", matView * matProjection);
                    device.Transform.World = Matrix.RotationX(0f) * Matrix.RotationY(0f);

                    int numPasses = effect.Begin(FX.None);
                    for (int p = 0; p < numPasses; p++)
                    {
                        effect.BeginPass(p);
                        device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                        effect.EndPass();
                    }
                    effect.End();

                    device.EndScene();

                    // Returns to the saved back buffer for the final pass.
                    device.SetRenderTarget(0, this.renderTargetBackup);
                    device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.Black, 1.0f, 0);
                    device.BeginScene();

                    //4th pass to filter the result across the screen
                    effect.SetValue("tex_finished", renderTarget);
                    // Draws the same full-screen quad with the same transforms, sampling
                    // tex_finished; a quarter-size preview is stretched over the whole screen
                    // here.
                    if(this.finalFiltering)
                        effect.Technique = "Filter";
                    else
                        effect.Technique = "DontFilter";
                    numPasses = effect.Begin(FX.None);
                    for (int p = 0; p < numPasses; p++)
                    {
                        effect.BeginPass(p);
                        device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                        effect.EndPass();
                    }
                    effect.End();

                    device.EndScene();
                    device.Present();
                }

                // Frees the flag so that the next caller on either thread can render.
                Interlocked.Exchange(ref isRendering, 0);
            }
        }

        /// <summary>
        /// Draws a texture stretched over the whole panel with a sprite, which is disposed after
        /// each call.
        /// </summary>
        private void ShowTexture(Texture texture)
        {
            using (Sprite s = new Sprite(device))
            {
                s.Begin(SpriteFlags.None);
                s.Draw(texture, new Rectangle(0, 0, d3dPanel.Width, d3dPanel.Height), new Vector3(0, 0, 0), new Vector3(0, 0, 1.0f), Color.White);
                s.End();
            }
        }

        private void RenderIntoSurface(Texture texture)
        {
            // Leaves this texture set as the render target; Render sets the next target itself.
            device.SetRenderTarget(0, texture.GetSurfaceLevel(0));
            device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.Black, 1.0f, 0);
            device.BeginScene();

            // Draws subset 0 of the box mesh once per effect pass.
            int numPasses = effect.Begin(FX.None);
            for (int p = 0; p < numPasses; p++)
            {
                effect.BeginPass(0);
                box.DrawSubset(0);
                effect.EndPass();
            }

            effect.End();
            device.EndScene();
        }
        #endregion

        #region 3D-mouse handling
        private void this_MouseUp(object sender, MouseEventArgs e)
        {
            this.isMouseDown = false;
        }

        private void this_MouseDown(object sender, MouseEventArgs e)
        {
            // Records the anchor that MouseMove measures its deltas from.
            this.isMouseDown = true;
            this.mouseDownX = e.X;
            this.mouseDownY = e.Y;
        }

        private void this_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isMouseDown && e.Button == MouseButtons.Left)
            {
                // 0.01 rad per pixel, measured from the last event because the anchor moves each
                // time: dragging 100 pixels up adds 1 rad to alpha.
                this.alpha += (this.mouseDownY - e.Y) * 0.01f;
                this.beta += (this.mouseDownX - e.X) * 0.01f;

                this.mouseDownX = e.X;
                this.mouseDownY = e.Y;

                // Turning the view changes which faces are entry and exit, so the maps are
                // rebuilt.
                PreRender(true);
            }
            else if (this.isMouseDown && e.Button == MouseButtons.Right)
            {
                // A right drag turns the light instead, at the same scale.
                this.alphaLight += (this.mouseDownY - e.Y) * 0.01f;
                this.betaLight += (this.mouseDownX - e.X) * 0.01f;

                this.mouseDownX = e.X;
                this.mouseDownY = e.Y;

                // The box does not move, so the existing maps are reused.
                PreRender(false);
            }
        }

        private void this_MouseEnter(object sender, EventArgs e)
        {
            // Takes focus when the pointer enters, since wheel events go to the focused control.
            d3dPanel.Focus();
        }

        /// <summary>
        /// One wheel notch forward (Delta 120) lowers zoom by 0.24, for example from 1.0 to 0.76. A
        /// step that would reach 0 or below is dropped, so a zoom of 0.2 stays 0.2. A preview with
        /// rebuilt maps is drawn either way.
        /// </summary>
        private void this_MouseWheel(Object sender, MouseEventArgs e)
        {
            //change camera-zoom; the orthographic view is zoom high, so it stays above 0
            if (zoom - e.Delta / 500f > 0f)
                zoom -= e.Delta / 500f;

            //update image
            PreRender(true);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The setter only swaps the reference; no handlers or resources are rebuilt.
        /// </summary>
        public Device Device
        {
            get { return device; }
            set { device = value; }
        }

        /// <summary>
        /// Each lighting and sampling setter stores the value, sends it to the shader under the
        /// same name and draws a preview that keeps the current maps.
        /// </summary>
        public float AmbientIntensity
        {
            get { return ambientIntensity; }
            set
            {
                ambientIntensity = value;
                effect.SetValue("ambientIntensity", ambientIntensity);
                PreRender(false);
            }
        }

        public float DiffuseIntensity
        {
            get { return diffuseIntensity; }
            set
            {
                diffuseIntensity = value;
                effect.SetValue("diffuseIntensity", diffuseIntensity);
                PreRender(false);
            }
        }

        public float SpecularIntensity
        {
            get { return specularIntensity; }
            set
            {
                specularIntensity = value;
                effect.SetValue("specularIntensity", specularIntensity);
                PreRender(false);
            }
        }

        public float SpecularSize
        {
            get { return specularSize; }
            set
            {
                specularSize = value;
                effect.SetValue("specularSize", specularSize);
                PreRender(false);
            }
        }

        public float StepSize
        {
            get { return stepSize; }
            set
            {
                stepSize = value;
                effect.SetValue("stepSize", stepSize);
                PreRender(false);
            }
        }

        public float GradientOffset
        {
            get { return gradientOffset; }
            set
            {
                gradientOffset = value;
                effect.SetValue("gradientOffset", gradientOffset);
                PreRender(false);
            }
        }

        /// <summary>
        /// Only stored; nothing is drawn until the next render.
        /// </summary>
        public float Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }

        public bool RenderPerspective
        {
            get { return this.renderPerspective; }
            set
            {
                this.renderPerspective = value;
                // Renders at full size with new maps straight away, not as a preview.
                Render(true);
            }
        }

        public bool FinalFiltering
        {
            get { return this.finalFiltering; }
            set
            {
                this.finalFiltering = value;
                // The reset reruns OnResetDevice, the only place sampler filters are set, and
                // creates new render targets; rendering with true then points the shader at them.
                device.Reset(new PresentParameters[] { this.presentParams });
                Render(true);
            }
        }

        public bool HighQuality
        {
            get { return this.highQuality; }
            set
            {
                this.highQuality = value;
                // Sent to the shader, followed by a full-size render with rebuilt maps.
                effect.SetValue("highQuality", this.highQuality);
                Render(true);
            }
        }

        public bool Render3D
        {
            get { return this.render3D; }
            set 
            {
                this.render3D = value;
                // The reset reapplies device state and rebuilds the render targets. Nothing is
                // drawn here, so the image changes only on the next render.
                device.Reset(new PresentParameters[] { this.presentParams});
                if (!value)
                {
                    // 2D drawing uses whatever technique is current, and 3D rendering leaves
                    // Filter or DontFilter set, so the 2D technique is restored here.
                    effect.Technique = "Transferlookup";
                    return;
                }
                // Refills the 10x10 quad that the raycast and filter passes draw.
                OnCreateVertexBuffer3D(this.vertexBuffer3D, null); 
            }
        }

        public float SlicePos
        {
            get { return slicePos; }
            set
            {
                slicePos = value;
                // Only the shader value changes; no render follows.
                effect.SetValue("slicePos", slicePos);
            }
        }

        public VolumeTexture VolumeTexture
        {
            get { return volumeTexture; }
            set
            {
                // A non-null volume enables Render; until one is set, every render call returns
                // without drawing.
                volumeTexture = value;
                effect.SetValue("tex_volume", this.volumeTexture);
            }
        }

        public Texture TransferTexture
        {
            get { return transferTexture; }
            set
            {
                // Bound to the shader as tex_transfer; no render follows.
                transferTexture = value;
                effect.SetValue("tex_transfer", this.transferTexture);
            }
        }

        #endregion

        #region Helper-Methods
        public void SetViewingDirection(byte viewingDirection, float ratio2D)
        {
            // ratio2D also decides the 2D projection in SetupMatrices, so the quad and the view
            // keep the same aspect.
            this.viewingDirection = viewingDirection;
            this.ratio2D = ratio2D;

            //change vertexbuffers for 2D-rendering
            OnCreateVertexBuffer2D(vertexBuffer2D, null);
            effect.SetValue("viewingDirection", (int)viewingDirection);
        }

        //sets the dimension of the selected dataset
        public void SetDimensions(ushort sizeX, ushort sizeY, ushort sizeZ)
        {
            this.sizeX = sizeX;
            this.sizeY = sizeY;
            this.sizeZ = sizeZ;

            //pass new dimensions to shader
            effect.SetValue("sizeX", (int)sizeX);
            effect.SetValue("sizeY", (int)sizeY);
            effect.SetValue("sizeZ", (int)sizeZ);

            //create new box; the previous volume's box is released first
            if (box != null)
                box.Dispose();
            // Each box edge is size times 1.5, divided by 25: a 256-voxel axis gives 384 / 25 =
            // 15.36 units. Mesh.Box centres the box at the origin, where the camera looks.
            box = Mesh.Box(device,(sizeX+(sizeX*0.5f))/25,(sizeY+(sizeY*0.5f))/25,(sizeZ+(sizeZ*0.5f))/25);
            // The reset rebuilds the render targets, then PreRender(true) redraws the maps for the
            // new box.
            device.Reset(new PresentParameters[] { this.presentParams });

            //output
            this.PreRender(true);
        }

        #endregion
    }
}
