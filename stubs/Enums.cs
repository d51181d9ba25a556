// Stand-in for Managed DirectX (namespace Microsoft.DirectX.Direct3D): the enumerations that
// Volumes names. On Windows the real assemblies replace this project.
using System;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware = 1 }
	public enum SwapEffect { Discard = 1 }
	public enum DepthFormat { D16 = 80 }
	public enum Format { A8R8G8B8 = 21, X8R8G8B8 = 22, L16 = 81 }
	public enum Pool { Default = 0, Managed = 1 }
	public enum LockFlags { None = 0 }
	public enum Blend { InvDestinationAlpha = 9 }
	public enum TextureFilter { Point = 1, Linear = 2 }
	/// <summary>
	/// Unlike the library's Cull, which also has None = 1, this stub cannot name culling off.
	/// </summary>
	public enum Cull { Clockwise = 2, CounterClockwise = 3 }
	public enum PrimitiveType { TriangleStrip = 5 }
	public enum FX { None = 0 }
	public enum ShaderFlags { None = 0 }
	public enum SpriteFlags { None = 0 }

	[Flags]
	public enum CreateFlags { HardwareVertexProcessing = 0x40, PureDevice = 0x10 }

	[Flags]
	public enum Usage { None = 0, RenderTarget = 1, WriteOnly = 8 }

	[Flags]
	public enum ClearFlags { Target = 1, ZBuffer = 2 }

	[Flags]
	public enum VertexFormats { Position = 0x2, Texture1 = 0x100 }
}
