/*
 * Tests the Volumes window end to end: starting the application through its assembly entry point,
 * opening volume files, failed and cancelled loads, closing, and re-rendering on window events.
 * Each test gets a form from helpers such as Start or StartWithVolume, drives it through Open or
 * control clicks, and then checks state by reading named fields of the form, its Transfer control
 * and its Renderer, along with shader parameters.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Volumerenderer;
using Xunit;
using static Driver;

/// <summary>
/// Start, opening volumes, closing and re-rendering the window.
/// </summary>
public class VolumesTests : WindowTests
{
	#region Start
	[Fact]
	public void MainOpensTheWindowWithTheRendererOnTheEffect()
	{
		string technique = null, status = null;
		// A Windows Forms timer ticks on the UI thread inside the message loop that the entry
		// point runs, so it can inspect and close the form; it polls every 50 ms until a visible
		// Volumes form exists.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		timer.Tick += (sender, e) =>
		{
			Volumes form = Application.OpenForms.OfType<Volumes>().FirstOrDefault(f => f.Visible);
			if (form == null)
				return;
			// Stopping before Close keeps the handler from running again once the form is gone.
			timer.Stop();
			technique = Effect(form).Technique;
			status = Field<ToolStripStatusLabel>(form, "statusBar").Text;
			form.Close();
		};
		timer.Start();

		// This call blocks until the message loop ends, which happens when the tick closes the
		// form, so the captured values are set by the time the asserts run.
		typeof(Volumes).Assembly.EntryPoint.Invoke(null, null);

		Assert.Equal("Transferlookup", technique);
		Assert.Equal("Please open a volume.", status);
	}

	[Fact]
	public void MainShowsARendererThatCannotStartAsAnError()
	{
		string directory = Environment.CurrentDirectory;
		// From the temp directory the effect file raycasting.fx is not found, so renderer startup
		// fails; the finally block restores the directory so that later tests can find it.
		Environment.CurrentDirectory = Path.GetTempPath();
		try
		{
			string message = ClosingMessageBox("Error", () => typeof(Volumes).Assembly.EntryPoint.Invoke(null, null));

			Assert.StartsWith("Could not start the rendering-engine.", message);
			Assert.Contains("raycasting.fx", message);
		}
		finally
		{
			Environment.CurrentDirectory = directory;
		}
	}
	#endregion

	#region Opening a volume
	[Fact]
	public void OpenVolumeLoadsHistogramTexturesAndShowsTheXSlices()
	{
		Volumes form = Start();
		// Densities 100 + y + z, 200 + … and 300 + … fall into the bins 10, 20 and 30, six each; x = 0 is empty.
		string path = WriteVolume(4, 3, 2, (x, y, z) => x == 0 ? 0 : 100 * x + y + z);

		Open(form, path);

		uint[] histogram = Field<uint[]>(Field<Transfer>(form, "transfer"), "histogramm");
		Assert.Equal(new uint[] { 6, 6, 6 }, new[] { histogram[10], histogram[20], histogram[30] });
		// The 24 voxels minus the six zero-density voxels at x = 0 leave 18, so density 0 is not
		// counted.
		Assert.Equal(18u, (uint)histogram.Sum(n => n));
		Assert.Equal(6u, Field<uint>(Field<Transfer>(form, "transfer"), "modalDensity"));

		// The box is indexed [z, y, x], so its lengths are 2, 3 and 4. texels[1,2,3] is 100·3 + 2
		// + 1 = 303, and x = 0 gives 0.
		ushort[,,] texels = Field<ushort[,,]>(Field<VolumeTexture>(Renderer(form), "volumeTexture"), "box");
		Assert.Equal(new[] { 2, 3, 4 }, new[] { texels.GetLength(0), texels.GetLength(1), texels.GetLength(2) });
		Assert.Equal(0, texels[1, 2, 0]);
		Assert.Equal(303, texels[1, 2, 3]);

		// The transfer function starts from transparent white at 0 to opaque white at 1.
		Assert.Same(Field<Transfer>(form, "transfer").TransferTexture, Field<Texture>(Renderer(form), "transferTexture"));
		Color[] transfer = TransferPixels(form);
		Assert.Equal(4096, transfer.Length);
		// Entry 2048 of 4096 lies halfway along the ramp, so its alpha is about 128 of 255.
		Assert.InRange(transfer[2048].A, 120, 136);
		Assert.True(transfer[2048].R > 250 && transfer[2048].G > 250 && transfer[2048].B > 250);
		Assert.True(transfer[4095].A > 250);

		Assert.Equal("\"" + Path.GetFileName(path) + "\" loaded. Size: X 4 | Y 3 | Z 2", Field<ToolStripStatusLabel>(form, "statusBar").Text);
		Assert.True(Field<RadioButton>(form, "radioButtonX").Checked);
		Assert.Equal(40, Field<TrackBar>(form, "trackBarSlices").Maximum);
		Assert.True(Field<TrackBar>(form, "trackBarSlices").Visible && Field<Transfer>(form, "transfer").Enabled);
		Assert.Equal(1, Shader(form, "viewingDirection"));
		Assert.Equal(4, Shader(form, "sizeX"));
		Assert.True(Field<Thread>(Renderer(form), "autoRenderThread").IsAlive);
	}

	/// <summary>
	/// The first case holds only three values after 4, 3, 2, short of the 24 that such a size
	/// needs. The second case holds 4099 and 4100, above 4095, the last index of the transfer
	/// table.
	/// </summary>
	[Theory]
	[InlineData(new ushort[] { 4, 3, 2, 1, 2, 3 })]
	[InlineData(new ushort[] { 1, 1, 2, 4099, 4100 })]
	public void AFileThatCannotBeReadShowsAnErrorAndLeavesTheGuiAsBefore(ushort[] content)
	{
		Volumes form = StartWithVolume();
		VolumeTexture loaded = Field<VolumeTexture>(Renderer(form), "volumeTexture");
		string path = Path.GetTempFileName();
		File.WriteAllBytes(path, content.SelectMany(BitConverter.GetBytes).ToArray());

		Thread shownOn = null;
		Form box = Answering("Error", dialog => { shownOn = Thread.CurrentThread; dialog.Close(); }, () => Open(form, path));

		Assert.NotEmpty(Field<string>(box, "msgbox_text"));
		// The error box must appear on the test's UI thread, not on a loading thread.
		Assert.Same(Thread.CurrentThread, shownOn);
		Assert.Equal("Please open a volume.", Field<ToolStripStatusLabel>(form, "statusBar").Text);
		Assert.False(Field<Button>(form, "buttonCancelLoading").Visible);
		Assert.True(Field<TrackBar>(form, "trackBarSlices").Visible && Field<Transfer>(form, "transfer").Enabled);
		// A failed load keeps the volume texture that was loaded before.
		Assert.Same(loaded, Field<VolumeTexture>(Renderer(form), "volumeTexture"));
	}

	[Fact]
	public void CancelLoadingStopsTheLoadAndLeavesTheGuiAsBefore()
	{
		Volumes form = Start();
		// A 256×256×64 volume takes long enough to load that the cancel click lands while loading
		// is still in progress.
		string path = WriteVolume(256, 256, 64, (x, y, z) => 1000);

		Open(form, path, Field<Button>(form, "buttonCancelLoading").PerformClick);

		Assert.Equal("Please open a volume.", Field<ToolStripStatusLabel>(form, "statusBar").Text);
		Assert.Null(Field<VolumeTexture>(Renderer(form), "volumeTexture"));
		Assert.False(Field<Button>(form, "buttonCancelLoading").Visible);
		Assert.False(Field<GroupBox>(form, "groupBoxViewMode").Enabled || Field<Transfer>(form, "transfer").Enabled);
		Assert.False(Field<GroupBox>(form, "groupBoxShowSlices").Visible || Field<GroupBox>(form, "groupBox3D").Visible);
	}
	#endregion

	#region The window
	[Fact]
	public void CloseApplicationEndsTheRenderThread()
	{
		Volumes form = StartWithVolume();
		Thread thread = Field<Thread>(Renderer(form), "autoRenderThread");

		Field<Button>(form, "buttonExit").PerformClick();

		// The timeout makes a render thread that hangs fail the test instead of blocking it.
		Assert.True(thread.Join(5000));
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void ResizingMaximisingAndActivatingRenderAgain()
	{
		Volumes form = StartWithVolume();
		Field<RadioButton>(form, "radioButton3D").Checked = true;
		Renderer renderer = Renderer(form);
		// With the render thread stopped, only the window's own events render.
		renderer.KillRenderThread();
		Field<Thread>(renderer, "autoRenderThread").Join();
		Action renderFinal = renderer.Render;
		// Each renderFinal call moves tex_finished off the low-res texture, so the next check
		// shows whether the event itself rendered a preview.
		Func<bool> renderedPreview = () => Shader(form, "tex_finished") == Field<Texture>(renderer, "renderTextureLowResRaycast");

		renderFinal();
		Raise(form, "OnResizeBegin", EventArgs.Empty);
		form.Size = new Size(form.Width + 40, form.Height + 30);
		// Size changes between ResizeBegin and ResizeEnd render no preview; only the end of the
		// resize does.
		Assert.False(renderedPreview());
		Raise(form, "OnResizeEnd", EventArgs.Empty);
		Assert.True(renderedPreview());

		renderFinal();
		// Maximising changes the size without ResizeBegin; Xvfb has no window manager that maximises.
		form.Size = new Size(form.Width + 40, form.Height + 30);
		Assert.True(renderedPreview());

		renderFinal();
		Raise(form, "OnActivated", EventArgs.Empty);
		Assert.True(renderedPreview());
	}
	#endregion
}
