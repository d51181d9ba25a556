/*
 * Each test opens a fresh window on a small volume and plays mouse input into the Transfer panel
 * by calling its protected On… handlers, so the real pointer takes no part. WindowTests then
 * closes the window. Results are read back two ways. Borders come from the panel's gradientColors
 * list, whose keys are fractions of the panel width. Colours come from the renderer's 4096-texel
 * transfer texture. Colours are chosen through the real ColorDialog: its Color is preset, then a
 * timer presses OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Volumerenderer;
using Xunit;
using static Driver;

/// <summary>
/// The transfer-function editor, driven with the mouse as its user does, on a loaded volume.
/// </summary>
public class TransferTests : WindowTests
{
	/// <summary>
	/// Built anew for each test, since xUnit creates one instance of the class per test.
	/// </summary>
	private readonly Volumes form = StartWithVolume();
	private Transfer Transfer => Field<Transfer>(form, "transfer");

	#region Helpers
	/// <summary>
	/// A plain move, then a press, a move with the button held and a release. A drag to the left,
	/// as from 300 to 250, gives the same area as one to the right.
	/// </summary>
	private void Drag(MouseButtons button, int from, int to)
	{
		Mouse(Transfer, "OnMouseMove", MouseButtons.None, from);
		Mouse(Transfer, "OnMouseDown", button, from);
		Mouse(Transfer, "OnMouseMove", button, to);
		Mouse(Transfer, "OnMouseUp", button, to);
	}

	/// <summary>
	/// Press and release at one point: this selects a border within reach, as at 104, or clears the
	/// selection, as at 400.
	/// </summary>
	private void Click(int x)
	{
		Mouse(Transfer, "OnMouseMove", MouseButtons.None, x);
		Mouse(Transfer, "OnMouseDown", MouseButtons.Left, x);
		Mouse(Transfer, "OnMouseUp", MouseButtons.Left, x);
	}

	/// <summary>
	/// Picks a colour in the colour dialog that opensDialog opens.
	/// </summary>
	private void PickColour(Color colour, Action opensDialog)
	{
		// Presetting Color makes the dialog open on it, so confirming with OK hands that colour
		// back to the form.
		Field<ColorDialog>(form, "colorDialog").Color = colour;
		Answering("Color", dialog => Driver.Click(dialog, "OK"), opensDialog);
	}

	/// <summary>
	/// The borders' positions on the panel.
	/// </summary>
	private int[] Borders()
	{
		// Multiplying by the width undoes the fraction: a border stored at 0.25 on a panel 400
		// wide gives 100.
		return Field<SortedList>(Transfer, "gradientColors").Keys.Cast<double>().Select(key => (int)Math.Round(key * Transfer.Width)).ToArray();
	}

	/// <summary>
	/// The transfer texture's texel under a position on the panel.
	/// </summary>
	private Color Texel(int x)
	{
		// Scales panel x to the 4096 texels: on a panel 512 wide, x = 150 gives texel 1200.
		return TransferPixels(form)[x * 4096 / Transfer.Width];
	}

	private static void AssertColour(Color expected, Color actual)
	{
		// Each channel may differ by up to 3, allowing for rounding between the panel and the
		// texture.
		Assert.True(new[] { expected.A - actual.A, expected.R - actual.R, expected.G - actual.G, expected.B - actual.B }.All(d => Math.Abs(d) <= 3), "expected " + expected + ", got " + actual);
	}
	#endregion

	[Fact]
	public void DraggingAcrossThePanelPaintsAreasInTheBrushColour()
	{
		PickColour(Color.Red, Field<Button>(form, "buttonColor").PerformClick);
		Drag(MouseButtons.Left, 100, 200);
		PickColour(Color.Blue, Field<Button>(form, "buttonColor").PerformClick);
		Drag(MouseButtons.Left, 300, 250);

		// Six borders: the two end stops at 0 and the width, plus two per area. The blue area
		// dragged from 300 back to 250 is stored as 250 to 300.
		Assert.Equal(new[] { 0, 100, 200, 250, 300, Transfer.Width }, Borders());
		Assert.Equal(6, Transfer.GradientBorderCount);
		AssertColour(Color.FromArgb(128, Color.Red), Texel(150));
		AssertColour(Color.FromArgb(128, Color.Blue), Texel(275));
		// Left of the first area the texture keeps its starting ramp, still faint this close to 0.
		Assert.True(Texel(50).A < 100);
	}

	[Fact]
	public void PressingCloserThanSixPixelsToABorderSelectsItAndTheBrushFollowsIt()
	{
		PickColour(Color.Blue, Field<Button>(form, "buttonColor").PerformClick);
		Scroll(Field<TrackBar>(form, "trackBarOpacity"), 200);
		Drag(MouseButtons.Left, 100, 200);
		PickColour(Color.Red, Field<Button>(form, "buttonColor").PerformClick);
		Scroll(Field<TrackBar>(form, "trackBarOpacity"), 50);

		// 106 is six pixels from the border at 100 and selects nothing; 104 is four away and
		// selects border 1.
		Click(106);
		Assert.Equal(-1, Field<int>(form, "selectedGradientBorderIndex"));
		Click(104);

		Assert.Equal(1, Field<int>(form, "selectedGradientBorderIndex"));
		// Selecting a border loads its colour and opacity into the brush controls; 200 of 255 is
		// 78.4 %, shown as 78%.
		Assert.Equal(Color.Blue.ToArgb(), Field<Button>(form, "buttonColor").BackColor.ToArgb());
		Assert.Equal(200, Field<TrackBar>(form, "trackBarOpacity").Value);
		Assert.Equal("78%", Field<TextBox>(form, "textBoxOpacity").Text);
	}

	[Fact]
	public void DraggingAnInnerBorderMovesItWithinItsNeighboursButTheEndStopsStay()
	{
		Drag(MouseButtons.Left, 100, 200);
		int width = Transfer.Width;

		Drag(MouseButtons.Left, 100, 150);
		// This drag would pass the neighbour at 200, so the border stays at 150.
		Drag(MouseButtons.Left, 150, 260);
		// The end stops do not move when dragged, at 0 or two pixels inside the width.
		Drag(MouseButtons.Left, 0, 50);
		Drag(MouseButtons.Left, width - 2, width - 60);

		Assert.Equal(new[] { 0, 150, 200, width }, Borders());
		// Between 150 and 200 the area keeps the default white brush at 128, while 100 to 150
		// falls back to the ramp.
		AssertColour(Color.FromArgb(128, Color.White), Texel(175));
		Assert.True(Texel(125).A < 120);
	}

	[Fact]
	public void RightClickRemovesAnInnerBorderButNotTheEndStops()
	{
		Drag(MouseButtons.Left, 100, 200);
		int width = Transfer.Width;

		// A right press and release on an inner border removes it; the same on either end stop
		// does nothing.
		Drag(MouseButtons.Right, 100, 100);
		Drag(MouseButtons.Right, 0, 0);
		Drag(MouseButtons.Right, width - 2, width - 2);

		Assert.Equal(new[] { 0, 200, width }, Borders());
		Assert.Equal(3, Transfer.GradientBorderCount);
		Assert.True(Texel(150).A < 120);
	}

	[Fact]
	public void OpacityAndColourRecolourTheSelectedBorderAndWithoutOneOnlyTheBrush()
	{
		PickColour(Color.Red, Field<Button>(form, "buttonColor").PerformClick);
		Drag(MouseButtons.Left, 100, 200);

		// Selects the border at 200, index 2 after the end stop and the border at 100, so the
		// slider then sets only its alpha, to 40.
		Click(200);
		Scroll(Field<TrackBar>(form, "trackBarOpacity"), 40);
		Click(100);
		// A double click on the border at 100 opens the colour dialog for it; Blue replaces its
		// colour and its alpha 128 stays.
		PickColour(Color.Blue, () => Mouse(Transfer, "OnMouseDoubleClick", MouseButtons.Left, 100));

		Assert.Equal(Color.FromArgb(40, Color.Red), Transfer.GetColorOf(2));
		Assert.Equal(Color.FromArgb(128, Color.Blue), Transfer.GetColorOf(1));
		AssertColour(Color.FromArgb(128, Color.Blue), Texel(101));
		// A linear blend from 128 at 100 to 40 at 200 gives 128 − 88 · 98 / 100 ≈ 41.8 at 198,
		// inside 38 to 45.
		Assert.InRange(Texel(198).A, 38, 45);

		// Pressing away from any border clears the selection, so the next opacity reaches only the
		// brush: 90 of 255 shows as 35%.
		Click(400);
		Scroll(Field<TrackBar>(form, "trackBarOpacity"), 90);
		Assert.Equal(40, Transfer.GetColorOf(2).A);
		Assert.Equal(90, Field<Color>(form, "gradientColor").A);
		Assert.Equal("35%", Field<TextBox>(form, "textBoxOpacity").Text);
	}

	[Fact]
	public void AnAreaReachingPastThePanelIsRefusedWithAMessage()
	{
		// An area from 300 to 40 pixels past the right edge is refused; the message box is closed
		// and its text read.
		string message = ClosingMessageBox("Could not insert gradient", () => Drag(MouseButtons.Left, 300, Transfer.Width + 40));

		Assert.StartsWith("There is already a gradient", message);
		Assert.Equal(new[] { 0, Transfer.Width }, Borders());
	}

	[Fact]
	public void OpeningAnotherVolumeResetsTheTransferFunctionToItsHistogram()
	{
		Drag(MouseButtons.Left, 100, 200);

		Open(form, WriteVolume(2, 2, 2, (x, y, z) => 2000));

		Assert.Equal(new[] { 0, Transfer.Width }, Borders());
		Assert.Equal(2, Transfer.GradientBorderCount);
		// All 2 · 2 · 2 = 8 voxels fall in bin 200, and modalDensity holds that count, 8.
		Assert.Equal(8u, Field<uint[]>(Transfer, "histogramm")[200]);
		Assert.Equal(8u, Field<uint>(Transfer, "modalDensity"));
		// After the reset the texture is again a ramp whose alpha at x is about 255 · x / width,
		// within 3.
		Assert.InRange(Texel(150).A, 255 * 150 / Transfer.Width - 3, 255 * 150 / Transfer.Width + 3);
	}

	[Fact]
	public void ThePanelPaintsOverAWindowThatCoveredIt()
	{
		Rectangle panel = Transfer.RectangleToScreen(Transfer.ClientRectangle);
		// A borderless white window exactly over the panel; once it closes, only the panel's own
		// painting can turn that spot dark again.
		Form cover = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, BackColor = Color.White, Bounds = panel };
		cover.Show();
		Application.DoEvents();
		cover.Close();
		Transfer.Refresh();
		Application.DoEvents();

		// Near the gradient's transparent end, below the histogram and off the grid lines.
		using (Bitmap pixel = new Bitmap(1, 1))
		{
			using (Graphics g = Graphics.FromImage(pixel))
				g.CopyFromScreen(panel.X + 5, panel.Y + 115, 0, 0, new Size(1, 1));
			Color seen = pixel.GetPixel(0, 0);
			Assert.True(seen.R < 60 && seen.G < 60 && seen.B < 60, "got " + seen);
		}
	}
}
