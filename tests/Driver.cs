using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Volumerenderer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Closes the windows that a test left open, also when it failed.
/// </summary>
public abstract class WindowTests : IDisposable
{
	public void Dispose()
	{
		foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			form.Close();
	}
}

/// <summary>
/// Drives the Volumes window as a user does and reads what the program leaves behind.
/// </summary>
static class Driver
{
	#region The window
	/// <summary>
	/// Builds and shows the window as Main does, on this thread's message queue.
	/// </summary>
	public static Volumes Start()
	{
		SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
		// The real pointer stays off the window, so that only the test's mouse events reach it.
		Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Right - 1, Screen.PrimaryScreen.Bounds.Bottom - 1);
		Volumes form = new Volumes();
		form.Show();
		Application.DoEvents();
		return form;
	}

	/// <summary>
	/// Pumps the message queue until the condition holds; fails after ten seconds.
	/// </summary>
	public static void WaitFor(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
			Application.DoEvents();
			Thread.Sleep(5);
		}
	}

	/// <summary>
	/// Runs action while a timer answers the dialog of that title when it opens; gives the dialog.
	/// </summary>
	public static Form Answering(string title, Action<Form> answer, Action action)
	{
		Form answered = null;
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		timer.Tick += (sender, e) =>
		{
			Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Text == title);
			if (dialog == null)
				return;
			timer.Stop();
			answered = dialog;
			dialog.BeginInvoke(new Action(() => answer(dialog)));
		};
		timer.Start();
		action();
		WaitFor(() => answered != null);
		timer.Dispose();
		return answered;
	}

	/// <summary>
	/// Closes the message box of that title that action shows; gives its message (Mono's message box keeps it in msgbox_text).
	/// </summary>
	public static string ClosingMessageBox(string title, Action action)
	{
		return Field<string>(Answering(title, dialog => dialog.Close(), action), "msgbox_text");
	}

	public static void Click(Form dialog, string button)
	{
		All(dialog).OfType<Button>().First(b => b.Text == button).PerformClick();
	}

	/// <summary>
	/// Opens a volume file through Open Volume and its file dialog; whileLoading runs once the load
	/// has begun, then the load is waited for.
	/// </summary>
	public static void Open(Volumes form, string path, Action whileLoading = null)
	{
		Answering("Open a volume", dialog =>
		{
			All(dialog).OfType<ComboBox>().First(c => c.Text == "*.dat").Text = path;
			Click(dialog, "Open");
		}, Field<Button>(form, "buttonOpenFile").PerformClick);
		whileLoading?.Invoke();
		WaitFor(() => Field<Button>(form, "buttonOpenFile").Enabled);
	}

	private static IEnumerable<Control> All(Control parent)
	{
		return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
	}
	#endregion

	#region Input
	/// <summary>
	/// Raises an event of a control as its input does, through its protected On… method.
	/// </summary>
	public static void Raise(Control control, string onEvent, EventArgs e)
	{
		control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
		Application.DoEvents();
	}

	public static void Mouse(Control control, string onEvent, MouseButtons button, int x, int y = 10, int delta = 0)
	{
		Raise(control, onEvent, new MouseEventArgs(button, 1, x, y, delta));
	}

	/// <summary>
	/// Moves a slider to value as its user does: the value changes and Scroll is raised.
	/// </summary>
	public static void Scroll(TrackBar trackBar, int value)
	{
		trackBar.Value = value;
		Raise(trackBar, "OnScroll", EventArgs.Empty);
	}
	#endregion

	#region What the program leaves
	public static T Field<T>(object owner, string name)
	{
		for (Type type = owner.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null)
				return (T)field.GetValue(owner);
		}
		throw new MissingFieldException(owner.GetType().Name, name);
	}

	public static Renderer Renderer(Volumes form)
	{
		return Field<Renderer>(form, "renderer");
	}

	public static Effect Effect(Volumes form)
	{
		return Field<Effect>(Renderer(form), "effect");
	}

	/// <summary>
	/// The value that the renderer last gave the effect's parameter.
	/// </summary>
	public static object Shader(Volumes form, string parameter)
	{
		Dictionary<string, object> values = Field<Dictionary<string, object>>(Effect(form), "values");
		lock (values)
			return values[parameter];
	}

	/// <summary>
	/// The value of the effect's parameter that the technique's pass last drew with.
	/// </summary>
	public static object Shader(Volumes form, string technique, string parameter)
	{
		Dictionary<string, Dictionary<string, object>> passValues = Field<Dictionary<string, Dictionary<string, object>>>(Effect(form), "passValues");
		lock (Field<Dictionary<string, object>>(Effect(form), "values"))
			return passValues[technique][parameter];
	}

	/// <summary>
	/// The ARGB pixels of the transfer texture that the renderer holds, 4096 of them.
	/// </summary>
	public static Color[] TransferPixels(Volumes form)
	{
		return Field<int[]>(Field<Texture>(Renderer(form), "transferTexture"), "pixels").Select(Color.FromArgb).ToArray();
	}
	#endregion

	#region Volumes
	/// <summary>
	/// Writes a .dat volume: three UInt16 sizes, then the densities with x fastest, then y, then z.
	/// </summary>
	public static string WriteVolume(int sizeX, int sizeY, int sizeZ, Func<int, int, int, int> density)
	{
		string path = Path.Combine(Path.GetTempPath(), "volume" + Guid.NewGuid().ToString("N") + ".dat");
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			writer.Write((ushort)sizeX);
			writer.Write((ushort)sizeY);
			writer.Write((ushort)sizeZ);
			for (int z = 0; z < sizeZ; z++)
				for (int y = 0; y < sizeY; y++)
					for (int x = 0; x < sizeX; x++)
						writer.Write((ushort)density(x, y, z));
		}
		return path;
	}

	/// <summary>
	/// Starts the window and opens a small volume in it.
	/// </summary>
	public static Volumes StartWithVolume(int sizeX = 8, int sizeY = 4, int sizeZ = 16)
	{
		Volumes form = Start();
		Open(form, WriteVolume(sizeX, sizeY, sizeZ, (x, y, z) => 10 * (x + y + z)));
		return form;
	}
	#endregion
}
