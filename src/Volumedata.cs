using System;
using Microsoft.DirectX.Direct3D;

namespace Volumerenderer
{
	/// <summary>
	/// An opened volume: its sizes and its densities as a 16-bit luminance volume texture.
	/// </summary>
	class Volumedata
	{
		/// <summary>
		/// Creates the volume texture of sizeX × sizeY × sizeZ on the device and fills it with the densities.
		/// </summary>
		/// <param name="values">Densities indexed [z, y, x], as LoadFile reads them.</param>
		public Volumedata(ushort sizeX, ushort sizeY, ushort sizeZ, UInt16[, ,] values, Device device)
		{
			SizeX = sizeX;
			SizeY = sizeY;
			SizeZ = sizeZ;

			VolumeTexture = new VolumeTexture(device, sizeX, sizeY, sizeZ, 1, Usage.None, Format.L16, Pool.Managed);
			// The locked box is indexed [z, y, x] like values, so the densities are copied as they are.
			Array box = VolumeTexture.LockBox(typeof(UInt16), 0, LockFlags.None, sizeZ, sizeY, sizeX);
			Array.Copy(values, box, values.Length);
			VolumeTexture.UnlockBox(0);
		}

		public ushort SizeX { get; }
		public ushort SizeY { get; }
		public ushort SizeZ { get; }
		public VolumeTexture VolumeTexture { get; }
	}
}
