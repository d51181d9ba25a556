/*
 * Each test starts its own window, most of them on a small written volume, and works the form's
 * controls by setting them or by raising their events through Driver. What reached the renderer is
 * read from its fields, from the effect's last set parameters, or from the values that a
 * technique's pass last drew with. Those pass values and some technique changes are polled with
 * WaitFor; the rest are asserted right after the input.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Volumerenderer;
using Xunit;
using static Driver;

/// <summary>
/// Slices, the 2D / 3D view mode, the 3D settings and the 3D mouse.
/// </summary>
public class ViewTests : WindowTests
{
	[Fact]
	public void EachAxisSetsTheSliderRangeTheQuadAndTheShaderAndTheSliderMovesTheSlice()
	{
		Volumes form = StartWithVolume(8, 4, 256);
		TrackBar slices = Field<TrackBar>(form, "trackBarSlices");

		// On the x axis the slider has 10 steps per voxel, 8 · 10 = 80, and ratio2D is sizeY /
		// sizeZ = 4 / 256. The elements are compared with Equals, so viewingDirection must arrive
		// boxed as an int and ratio2D as a float.
		Assert.Equal(new object[] { 80, 4f / 256, 1 }, new object[] { slices.Maximum, Field<float>(Renderer(form), "ratio2D"), Shader(form, "viewingDirection") });
		Field<RadioButton>(form, "radioButtonY").Checked = true;
		// Along y: 4 · 10 = 40 steps, ratio sizeX / sizeZ = 8 / 256, direction 2.
		Assert.Equal(new object[] { 40, 8f / 256, 2 }, new object[] { slices.Maximum, Field<float>(Renderer(form), "ratio2D"), Shader(form, "viewingDirection") });
		Field<RadioButton>(form, "radioButtonZ").Checked = true;
		// Along z: 256 · 10 = 2560 steps and ratio sizeX / sizeY = 8 / 4; the slider starts
		// halfway, at 1280.
		Assert.Equal(new object[] { 2560, 8f / 4, 3 }, new object[] { slices.Maximum, Field<float>(Renderer(form), "ratio2D"), Shader(form, "viewingDirection") });
		Assert.Equal(1280, slices.Value);

		Scroll(slices, 640);

		// 640 / 2560 = 0.25. The text is formatted with N2 in the current culture, so the
		// expectation is built the same way.
		Assert.Equal(25f.ToString("N2") + "%", Field<TextBox>(form, "textBoxSlicePos").Text);
		Assert.Equal(0.25f, Shader(form, "slicePos"));
	}

	[Fact]
	public void ViewModeSwitchesControlsAndTechniqueAndItsOptionsReachTheRenderer()
	{
		Volumes form = StartWithVolume();
		Renderer renderer = Renderer(form);

		Field<RadioButton>(form, "radioButton3D").Checked = true;
		Assert.True(renderer.Render3D && Field<GroupBox>(form, "groupBox3D").Visible && Field<CheckBox>(form, "checkBoxHQ").Enabled);
		Assert.False(Field<GroupBox>(form, "groupBoxShowSlices").Visible || Field<TrackBar>(form, "trackBarSlices").Visible);
		WaitFor(() => Effect(form).Technique == "Filter");
		// The ray-casting quad, corners at ±5, fills the target: its corner lands on a corner of clip space.
		Matrix quad = (Matrix)Shader(form, "Raycast", "xViewProjection");
		// This is w of the corner (5, 5, 0, 1) taken as a row vector; x and y divided by it must
		// be ±1 to three places.
		float w = 5 * quad.M14 + 5 * quad.M24 + quad.M44;
		Assert.Equal(1, Math.Abs(5 * quad.M11 + 5 * quad.M21 + quad.M41) / w, 3);
		Assert.Equal(1, Math.Abs(5 * quad.M12 + 5 * quad.M22 + quad.M42) / w, 3);

		Field<CheckBox>(form, "checkBoxHQ").Checked = true;
		Assert.Equal(true, Shader(form, "highQuality"));
		// While high quality is on, the perspective box is disabled.
		Assert.False(Field<CheckBox>(form, "checkBoxPerspektive").Enabled);
		Field<CheckBox>(form, "checkBoxHQ").Checked = false;

		// An orthographic projection keeps w = 1; a perspective one makes it the depth.
		Field<CheckBox>(form, "checkBoxPerspektive").Checked = false;
		WaitFor(() => ((Matrix)Shader(form, "GenerateDepthmap", "xViewProjection")).M44 == 1);

		Field<CheckBox>(form, "checkBoxFilterOutput").Checked = false;
		// The sampler state is on the device as soon as the box changes, while the technique is
		// polled for.
		Assert.Equal(TextureFilter.Point, Field<Device>(renderer, "device").SamplerState[0].MinFilter);
		WaitFor(() => Effect(form).Technique == "DontFilter");

		Field<RadioButton>(form, "radioButtonSlices").Checked = true;
		Assert.False(renderer.Render3D || Field<GroupBox>(form, "groupBox3D").Visible);
		Assert.True(Field<TrackBar>(form, "trackBarSlices").Visible);
		// Unlike Filter and DontFilter above, Transferlookup is checked without waiting.
		Assert.Equal("Transferlookup", Effect(form).Technique);
	}

	[Theory]
	[InlineData("trackBarAmbientIntensity", 40, "ambientIntensity", 0.4f)]
	[InlineData("trackBarDiffuseIntensity", 25, "diffuseIntensity", 2.5f)]
	[InlineData("trackBarSpecularIntensity", 700, "specularIntensity", 700f)]
	[InlineData("trackBarSpecularSize", 250, "specularSize", 2.5f)]
	[InlineData("trackBarStepSize", 100, "stepSize", 0.01f)]
	[InlineData("trackBarGradientOffset", 300, "gradientOffset", 300f)]
	public void A3DSettingsSliderReachesTheShaderAndShowsItsValue(string slider, int value, string parameter, float expected)
	{
		// No volume is opened: the sliders reach the effect without one.
		Volumes form = Start();
		TrackBar trackBar = Field<TrackBar>(form, slider);

		// Scaling per slider: ambient and specular size divide by 100, diffuse by 10 and step size
		// by 10000; specular intensity and gradient offset pass as they are.
		Scroll(trackBar, value);

		// Compared as boxed objects, so the parameter must be a float exactly equal to the
		// expected one; the tooltip shows that float as text.
		Assert.Equal(expected, Shader(form, parameter));
		Assert.Equal("" + expected, Field<ToolTip>(form, "toolTipInstant").GetToolTip(trackBar));
	}

	[Fact]
	public void LeftDragTurnsTheVolumeRightDragTheLightAndTheWheelZooms()
	{
		Volumes form = StartWithVolume();
		Panel panel = Field<Panel>(form, "panelRenderer");
		Field<RadioButton>(form, "radioButton3D").Checked = true;
		Func<string, Matrix> rotation = name => (Matrix)Shader(form, name);
		// Waits until the effect has been given a light rotation, so the first snapshot is not
		// null.
		WaitFor(() => Shader(form, "lightRotation") != null);
		Matrix view = rotation("viewRotation"), light = rotation("lightRotation");

		Mouse(panel, "OnMouseDown", MouseButtons.Left, 100, 100);
		Mouse(panel, "OnMouseMove", MouseButtons.Left, 130, 80);
		Mouse(panel, "OnMouseUp", MouseButtons.Left, 130, 80);
		// A left drag of (+30, −20) turns the view, while the light rotation stays as it was.
		WaitFor(() => !rotation("viewRotation").Equals(view));
		Assert.Equal(light, rotation("lightRotation"));

		view = rotation("viewRotation");
		Mouse(panel, "OnMouseDown", MouseButtons.Right, 100, 100);
		Mouse(panel, "OnMouseMove", MouseButtons.Right, 90, 120);
		Mouse(panel, "OnMouseUp", MouseButtons.Right, 90, 120);
		// A right drag turns the light and leaves the view rotation alone.
		WaitFor(() => !rotation("lightRotation").Equals(light));
		Assert.Equal(view, rotation("viewRotation"));

		float zoom = Renderer(form).Zoom;
		Mouse(panel, "OnMouseWheel", MouseButtons.None, 100, 100, 120);
		// One notch of 120 lowers the zoom by 120 / 500 = 0.24.
		Assert.Equal(zoom - 120 / 500f, Renderer(form).Zoom);

		// Far in, the zoom stops above 0, where the orthographic view would shrink to nothing and turn over.
		for (int notch = 0; notch < 40; notch++)
			Mouse(panel, "OnMouseWheel", MouseButtons.None, 100, 100, 120);
		// Forty more notches would take 9.6 off in all, yet the zoom stays above 0.
		Assert.True(Renderer(form).Zoom > 0);
	}
}
