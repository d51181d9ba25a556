// Stand-in for Managed DirectX (namespace Microsoft.DirectX.Direct3D): the adapter, the device and
// its states. It draws nothing: the drawing calls are taken and do nothing, while the states keep
// what is set. On Windows the real assemblies replace this project.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// What the stand-in device can do: vertex and pixel shader 3.0.
	/// </summary>
	public struct Caps
	{
		public Version VertexShaderVersion { get { return new Version(3, 0); } }
		public Version PixelShaderVersion { get { return new Version(3, 0); } }
	}

	public class AdapterInformation
	{
		public int Adapter { get { return 0; } }
	}

	public class AdapterListCollection
	{
		public AdapterInformation Default { get { return new AdapterInformation(); } }
	}

	/// <summary>
	/// The adapters of the machine: one, the stand-in's.
	/// </summary>
	public static class Manager
	{
		public static AdapterListCollection Adapters { get { return new AdapterListCollection(); } }

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			return new Caps();
		}
	}

	public class PresentParameters
	{
		public bool Windowed { get; set; }
		public SwapEffect SwapEffect { get; set; }
		public bool EnableAutoDepthStencil { get; set; }
		public DepthFormat AutoDepthStencilFormat { get; set; }
	}

	/// <summary>
	/// Render states. Single values of these types are written whole, so no lock is needed.
	/// </summary>
	public class RenderStateManager
	{
		public bool Lighting { get; set; } = true;
		public Blend SourceBlend { get; set; }
		public Blend DestinationBlend { get; set; }
		public bool AlphaBlendEnable { get; set; }
		public Cull CullMode { get; set; } = Cull.CounterClockwise;
	}

	public class SamplerStateManager
	{
		public TextureFilter MinFilter { get; set; } = TextureFilter.Point;
		public TextureFilter MagFilter { get; set; } = TextureFilter.Point;
	}

	public class SamplerStateManagerCollection
	{
		private readonly SamplerStateManager[] samplers = { new SamplerStateManager(), new SamplerStateManager() };

		public SamplerStateManager this[int index] { get { return samplers[index]; } }
	}

	/// <summary>
	/// The fixed-function matrices, kept under a lock since a matrix is not written in one step.
	/// </summary>
	public class Transforms
	{
		private Matrix view, projection, world;

		public Matrix View
		{
			get { lock (this) return view; }
			set { lock (this) view = value; }
		}

		public Matrix Projection
		{
			get { lock (this) return projection; }
			set { lock (this) projection = value; }
		}

		public Matrix World
		{
			get { lock (this) return world; }
			set { lock (this) world = value; }
		}
	}

	/// <summary>
	/// The device on a window. Reset raises DeviceReset, as the real device does once it is reset.
	/// </summary>
	public class Device
	{
		// At first the back buffer.
		private Surface renderTarget = new Surface();

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters) { }

		public event EventHandler DeviceReset;

		public RenderStateManager RenderState { get; } = new RenderStateManager();
		public SamplerStateManagerCollection SamplerState { get; } = new SamplerStateManagerCollection();
		public Transforms Transform { get; } = new Transforms();
		public VertexFormats VertexFormat { get; set; }

		public void Reset(params PresentParameters[] presentationParameters)
		{
			DeviceReset?.Invoke(this, EventArgs.Empty);
		}

		public Surface GetRenderTarget(int renderTargetIndex)
		{
			return renderTarget;
		}

		public void SetRenderTarget(int renderTargetIndex, Surface renderTarget)
		{
			this.renderTarget = renderTarget;
		}

		#region Drawing (taken, draws nothing)
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
		public void BeginScene() { }
		public void EndScene() { }
		public void Present() { }
		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
		#endregion
	}
}
