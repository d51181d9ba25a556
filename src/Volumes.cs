/*
 * Main window of a volume viewer. It reads a binary volume file on a background worker, builds a
 * density histogram while reading, and hands the data and a transfer-function texture to a
 * renderer that draws into panelRenderer. LoadFile runs off the UI thread and fills the shared
 * histogramm and modalDensity fields; RunWorkerCompleted later reads them on the UI thread to set
 * up the transfer editor, the renderer and the X slice view, then starts the render thread. Mouse
 * handlers on the transfer control track a hovered border, a selected border and a drag start, and
 * each color edit regenerates the transfer texture and passes it to the renderer. Radio buttons
 * and track bars switch between 2D and 3D and push lighting and sampling values into the renderer,
 * while window events re-render after resizing or activation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Volumerenderer
{
	/// <summary>
	/// This volumerenderer shows a given 3D-Volume-dataset in several different kinds of ways.
	/// 2D-slices or real 3D-rendering.
	/// Integrated editors, so you can play around with the transferfunction, clipping the density,
	/// marking and colorizing areas of your choice.
	/// </summary>	
	public class Volumes : Form
	{
		#region Constants
		/// <summary>
		/// Axis codes passed to Set2DViewingDirection and then on to renderer.SetViewingDirection;
		/// the switch there knows only these three values.
		/// </summary>
		public const byte X = 0x1;
		public const byte Y = 0x2;
		public const byte Z = 0x3;
		/// <summary>
		/// Full anchoring, given back to panelRenderer by OnResize whenever the window leaves the
		/// minimized state.
		/// </summary>
		const AnchorStyles ALL_ANCHOR = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
		#endregion
		
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			// The base form disposes its child controls here; the designer container above holds
			// the components it created, such as toolTipInstant.
			base.Dispose( disposing );
		}
		#endregion

		#region GUI-Controls
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonOpenFile;
		private System.Windows.Forms.Button buttonExit;
		private System.Windows.Forms.Panel panelRenderer;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.ComponentModel.BackgroundWorker backgroundWorkerLoad;
		private System.Windows.Forms.Button buttonCancelLoading;
		private System.Windows.Forms.GroupBox groupBoxShowSlices;
		private System.Windows.Forms.RadioButton radioButtonZ;
		private System.Windows.Forms.RadioButton radioButtonY;
		private System.Windows.Forms.RadioButton radioButtonX;
		private System.Windows.Forms.TrackBar trackBarSlices;
		private System.Windows.Forms.Label labelSlicePos;
		private System.Windows.Forms.Panel gp2;
		private System.Windows.Forms.Panel gp3;
		private System.Windows.Forms.Panel gp6;
		private System.Windows.Forms.Panel gp7;
		private System.Windows.Forms.Panel gp8;
		private System.Windows.Forms.Panel gp9;
		private System.Windows.Forms.Panel gp11;
		private System.Windows.Forms.Panel gp12;
		private System.Windows.Forms.Panel gp13;
		private System.Windows.Forms.Panel gp15;
		/// <summary>
		/// Transfer-function editor control. It has no device until the constructor hands it the
		/// renderer's device.
		/// </summary>
		private Transfer transfer;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.TrackBar trackBarOpacity;
		private System.Windows.Forms.Label labelOpacity;
		private System.Windows.Forms.Label label100Proz;
		private System.Windows.Forms.Label label0Proz;
		private System.Windows.Forms.ColorDialog colorDialog;
		private System.Windows.Forms.Button buttonColor;
		private System.Windows.Forms.Panel panelBrushSettings;
		private System.Windows.Forms.TextBox textBoxOpacity;
		private System.Windows.Forms.ToolStripProgressBar progressBar;
		private System.Windows.Forms.GroupBox groupBoxViewMode;
		private System.Windows.Forms.RadioButton radioButton3D;
		private System.Windows.Forms.RadioButton radioButtonSlices;
		private System.Windows.Forms.TextBox textBoxSlicePos;
		private System.Windows.Forms.GroupBox groupBox3D;
		private System.Windows.Forms.Panel gp10;
		private System.Windows.Forms.Panel gp16;
		private System.Windows.Forms.Panel gp14;
		private System.Windows.Forms.Panel gp4;
		private System.Windows.Forms.Panel gp1;
		private System.Windows.Forms.Panel gp5;
		private System.Windows.Forms.Label labelAmbientIntensity;
		private System.Windows.Forms.TrackBar trackBarSpecularIntensity;
		private System.Windows.Forms.TrackBar trackBarDiffuseIntensity;
		private System.Windows.Forms.TrackBar trackBarAmbientIntensity;
		private System.Windows.Forms.Label labelSpecularIntensity;
		private System.Windows.Forms.Label labelDiffuseIntensity;
		private System.Windows.Forms.Label labelSpecularShine;
		private System.Windows.Forms.TrackBar trackBarSpecularSize;
		private System.Windows.Forms.Label labelStepSize;
		private System.Windows.Forms.TrackBar trackBarStepSize;
		private System.Windows.Forms.CheckBox checkBoxPerspektive;
		private System.Windows.Forms.ToolTip toolTipInstant;
		private System.Windows.Forms.Label labelGradientOffset;
		private System.Windows.Forms.TrackBar trackBarGradientOffset;
		private System.Windows.Forms.ToolStripStatusLabel statusBar;
		private System.Windows.Forms.CheckBox checkBoxFilterOutput;
		private System.Windows.Forms.CheckBox checkBoxHQ;
		#endregion

		#region Instances
		/// <summary>
		/// Set from the worker's result after each successful load; null until the first load, so
		/// the slice handlers that read its sizes must not run earlier.
		/// </summary>
		private Volumedata volumedata;
		private Renderer renderer;
		#endregion

		#region Fields
		/// <summary>
		/// Histogram of non-zero densities, one bucket per 10 density units (a value of 1234 counts
		/// in bucket 123). LoadFile replaces it on each load.
		/// </summary>
		uint[] histogramm = new uint[410];
		string filename = "";
		/// <summary>
		/// Despite the name, this holds the largest bucket count in histogramm, not a density; it
		/// goes with the histogram to the transfer control.
		/// </summary>
		uint modalDensity = 0;
		/// <summary>
		/// Set once a load has succeeded; a later cancelled load uses it to decide whether to
		/// restore the viewing controls.
		/// </summary>
		bool fileOpen = false;
		/// <summary>
		/// Slice position as a fraction from 0 to 1, kept across axis changes so that switching
		/// axis keeps the relative depth.
		/// </summary>
		float slicePos = 0.5f;

		// mouse interaction
		int hoveredGradientBorderIndex = -1;
		/// <summary>
		/// Border index that colour and opacity edits apply to; -1 means none, and edits then
		/// change only the brush colour.
		/// </summary>
		int selectedGradientBorderIndex = -1;
		/// <summary>
		/// While true, the hovered index stays frozen, so a drag keeps acting on the border it
		/// started on even when the cursor drifts off it.
		/// </summary>
		bool mouseDown = false;
		bool mouseOverGradientBorder = false;
		Color gradientColor = Color.FromArgb(128, Color.White);
		/// <summary>
		/// Passed into transfer.MouseOverGradientBorder on each move; its two entries then bound,
		/// exclusively, the x range within which a dragged border may be moved.
		/// </summary>
		int[] mouseBorderDraggingBounds = new int[2] { 0, 0 };
		/// <summary>
		/// X position of the last mouse press on the transfer control; -1 after a load means no
		/// press yet.
		/// </summary>
		int mouseStartX = -1;

		// window sizing
		bool resizing = false;
		/// <summary>
		/// Last window state seen by OnResize. It starts as Normal, the enum default, so only a
		/// real state change touches the anchor.
		/// </summary>
		FormWindowState formWindowState;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor inits GUI- and Rendertarget-Window, all components
		/// and opens 2D-volume rendering window.
		/// </summary>
		public Volumes()
		{
			// The controls must exist first, because the renderer is built on panelRenderer.
			InitializeComponent();
			InitializeBackgoundWorker();

			// to reduce flicker:
			this.DoubleBuffered = true;
			// With ResizeRedraw the whole form repaints on each resize, and OnPaint in turn
			// refreshes the transfer control.
			this.ResizeRedraw = true;

			// init renderer
			try
			{ renderer = new Renderer(this.panelRenderer); }
			catch (Exception e)
			{ throw e; }

			// connect renderer with transferfunction-gui
			transfer.Device = renderer.Device;
		}

		/// <summary>
		/// Init background worker which allows us to redraw while loading a file.
		/// </summary>
		private void InitializeBackgoundWorker()
		{
			// The handlers are wired once here, so every later RunWorkerAsync uses the same three
			// callbacks.
			backgroundWorkerLoad.DoWork += new DoWorkEventHandler(backgroundWorkerLoad_DoWork);
			backgroundWorkerLoad.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerLoad_RunWorkerCompleted);
			backgroundWorkerLoad.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerLoad_ProgressChanged);
		}

		/// <summary>
		/// Creates and lays out all controls of the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Volumes));
			this.buttonOpenFile = new System.Windows.Forms.Button();
			this.buttonExit = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.backgroundWorkerLoad = new System.ComponentModel.BackgroundWorker();
			this.buttonCancelLoading = new System.Windows.Forms.Button();
			this.groupBoxShowSlices = new System.Windows.Forms.GroupBox();
			this.radioButtonZ = new System.Windows.Forms.RadioButton();
			this.radioButtonY = new System.Windows.Forms.RadioButton();
			this.radioButtonX = new System.Windows.Forms.RadioButton();
			this.trackBarSlices = new System.Windows.Forms.TrackBar();
			this.labelSlicePos = new System.Windows.Forms.Label();
			this.gp6 = new System.Windows.Forms.Panel();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusBar = new System.Windows.Forms.ToolStripStatusLabel();
			this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.trackBarOpacity = new System.Windows.Forms.TrackBar();
			this.labelOpacity = new System.Windows.Forms.Label();
			this.label100Proz = new System.Windows.Forms.Label();
			this.label0Proz = new System.Windows.Forms.Label();
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.buttonColor = new System.Windows.Forms.Button();
			this.panelBrushSettings = new System.Windows.Forms.Panel();
			this.textBoxOpacity = new System.Windows.Forms.TextBox();
			this.groupBoxViewMode = new System.Windows.Forms.GroupBox();
			this.checkBoxHQ = new System.Windows.Forms.CheckBox();
			this.radioButton3D = new System.Windows.Forms.RadioButton();
			this.radioButtonSlices = new System.Windows.Forms.RadioButton();
			this.textBoxSlicePos = new System.Windows.Forms.TextBox();
			this.gp15 = new System.Windows.Forms.Panel();
			this.gp12 = new System.Windows.Forms.Panel();
			this.gp13 = new System.Windows.Forms.Panel();
			this.gp9 = new System.Windows.Forms.Panel();
			this.gp11 = new System.Windows.Forms.Panel();
			this.panelRenderer = new System.Windows.Forms.Panel();
			this.gp8 = new System.Windows.Forms.Panel();
			this.gp7 = new System.Windows.Forms.Panel();
			this.gp3 = new System.Windows.Forms.Panel();
			this.gp2 = new System.Windows.Forms.Panel();
			this.groupBox3D = new System.Windows.Forms.GroupBox();
			this.checkBoxFilterOutput = new System.Windows.Forms.CheckBox();
			this.labelGradientOffset = new System.Windows.Forms.Label();
			this.trackBarGradientOffset = new System.Windows.Forms.TrackBar();
			this.labelStepSize = new System.Windows.Forms.Label();
			this.trackBarStepSize = new System.Windows.Forms.TrackBar();
			this.checkBoxPerspektive = new System.Windows.Forms.CheckBox();
			this.labelSpecularShine = new System.Windows.Forms.Label();
			this.trackBarSpecularSize = new System.Windows.Forms.TrackBar();
			this.labelSpecularIntensity = new System.Windows.Forms.Label();
			this.labelDiffuseIntensity = new System.Windows.Forms.Label();
			this.labelAmbientIntensity = new System.Windows.Forms.Label();
			this.trackBarSpecularIntensity = new System.Windows.Forms.TrackBar();
			this.trackBarDiffuseIntensity = new System.Windows.Forms.TrackBar();
			this.trackBarAmbientIntensity = new System.Windows.Forms.TrackBar();
			this.gp10 = new System.Windows.Forms.Panel();
			this.gp16 = new System.Windows.Forms.Panel();
			this.gp14 = new System.Windows.Forms.Panel();
			this.gp4 = new System.Windows.Forms.Panel();
			this.gp1 = new System.Windows.Forms.Panel();
			this.gp5 = new System.Windows.Forms.Panel();
			this.toolTipInstant = new System.Windows.Forms.ToolTip(this.components);
			this.transfer = new Volumerenderer.Transfer();
			this.groupBoxShowSlices.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSlices)).BeginInit();
			this.statusStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarOpacity)).BeginInit();
			this.panelBrushSettings.SuspendLayout();
			this.groupBoxViewMode.SuspendLayout();
			this.groupBox3D.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarGradientOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarStepSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSpecularSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSpecularIntensity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarDiffuseIntensity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarAmbientIntensity)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOpenFile
			// 
			this.buttonOpenFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonOpenFile.Location = new System.Drawing.Point(16, 17);
			this.buttonOpenFile.Name = "buttonOpenFile";
			this.buttonOpenFile.Size = new System.Drawing.Size(140, 39);
			this.buttonOpenFile.TabIndex = 0;
			this.buttonOpenFile.Text = "Open Volume";
			this.buttonOpenFile.UseVisualStyleBackColor = true;
			this.buttonOpenFile.Click += new System.EventHandler(this.buttonOpenFile_Click);
			// 
			// buttonExit
			// 
			this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonExit.Location = new System.Drawing.Point(15, 578);
			this.buttonExit.Name = "buttonExit";
			this.buttonExit.Size = new System.Drawing.Size(108, 23);
			this.buttonExit.TabIndex = 1;
			this.buttonExit.Text = "Close Application";
			this.buttonExit.UseVisualStyleBackColor = true;
			this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.FileName = "*.dat";
			this.openFileDialog.Title = "Open a volume";
			// 
			// backgroundWorkerLoad
			// 
			this.backgroundWorkerLoad.WorkerReportsProgress = true;
			this.backgroundWorkerLoad.WorkerSupportsCancellation = true;
			// 
			// buttonCancelLoading
			// 
			this.buttonCancelLoading.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonCancelLoading.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonCancelLoading.Location = new System.Drawing.Point(15, 578);
			this.buttonCancelLoading.Name = "buttonCancelLoading";
			this.buttonCancelLoading.Size = new System.Drawing.Size(107, 23);
			this.buttonCancelLoading.TabIndex = 4;
			this.buttonCancelLoading.Text = "Cancel Loading";
			this.buttonCancelLoading.UseVisualStyleBackColor = true;
			this.buttonCancelLoading.Visible = false;
			this.buttonCancelLoading.Click += new System.EventHandler(this.buttonCancelLoading_Click);
			// 
			// groupBoxShowSlices
			// 
			this.groupBoxShowSlices.Controls.Add(this.radioButtonZ);
			this.groupBoxShowSlices.Controls.Add(this.radioButtonY);
			this.groupBoxShowSlices.Controls.Add(this.radioButtonX);
			this.groupBoxShowSlices.ForeColor = System.Drawing.Color.White;
			this.groupBoxShowSlices.Location = new System.Drawing.Point(16, 155);
			this.groupBoxShowSlices.Name = "groupBoxShowSlices";
			this.groupBoxShowSlices.Size = new System.Drawing.Size(140, 94);
			this.groupBoxShowSlices.TabIndex = 5;
			this.groupBoxShowSlices.TabStop = false;
			this.groupBoxShowSlices.Text = "Show slices";
			this.groupBoxShowSlices.Visible = false;
			// 
			// radioButtonZ
			// 
			this.radioButtonZ.AutoSize = true;
			this.radioButtonZ.Location = new System.Drawing.Point(11, 66);
			this.radioButtonZ.Name = "radioButtonZ";
			this.radioButtonZ.Size = new System.Drawing.Size(56, 17);
			this.radioButtonZ.TabIndex = 2;
			this.radioButtonZ.Text = "Z Axis";
			this.radioButtonZ.UseVisualStyleBackColor = true;
			this.radioButtonZ.CheckedChanged += new System.EventHandler(this.radioButtonZ_CheckedChanged);
			// 
			// radioButtonY
			// 
			this.radioButtonY.AutoSize = true;
			this.radioButtonY.Location = new System.Drawing.Point(11, 43);
			this.radioButtonY.Name = "radioButtonY";
			this.radioButtonY.Size = new System.Drawing.Size(56, 17);
			this.radioButtonY.TabIndex = 1;
			this.radioButtonY.Text = "Y Axis";
			this.radioButtonY.UseVisualStyleBackColor = true;
			this.radioButtonY.CheckedChanged += new System.EventHandler(this.radioButtonY_CheckedChanged);
			// 
			// radioButtonX
			// 
			this.radioButtonX.AutoSize = true;
			this.radioButtonX.Checked = true;
			this.radioButtonX.Location = new System.Drawing.Point(11, 20);
			this.radioButtonX.Name = "radioButtonX";
			this.radioButtonX.Size = new System.Drawing.Size(56, 17);
			this.radioButtonX.TabIndex = 0;
			this.radioButtonX.TabStop = true;
			this.radioButtonX.Text = "X Axis";
			this.radioButtonX.UseVisualStyleBackColor = true;
			this.radioButtonX.CheckedChanged += new System.EventHandler(this.radioButtonX_CheckedChanged);
			// 
			// trackBarSlices
			// 
			this.trackBarSlices.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
			this.trackBarSlices.Location = new System.Drawing.Point(246, 439);
			this.trackBarSlices.Name = "trackBarSlices";
			this.trackBarSlices.Size = new System.Drawing.Size(513, 37);
			this.trackBarSlices.TabIndex = 7;
			this.trackBarSlices.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBarSlices.Visible = false;
			this.trackBarSlices.Scroll += new System.EventHandler(this.trackBarSlices_Scroll);
			// 
			// labelSlicePos
			// 
			this.labelSlicePos.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.labelSlicePos.AutoSize = true;
			this.labelSlicePos.ForeColor = System.Drawing.Color.White;
			this.labelSlicePos.Location = new System.Drawing.Point(177, 442);
			this.labelSlicePos.Name = "labelSlicePos";
			this.labelSlicePos.Size = new System.Drawing.Size(69, 13);
			this.labelSlicePos.TabIndex = 8;
			this.labelSlicePos.Text = "Slice position";
			this.labelSlicePos.Visible = false;
			// 
			// gp6
			// 
			this.gp6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gp6.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp6.BackgroundImage")));
			this.gp6.Location = new System.Drawing.Point(187, 14);
			this.gp6.Name = "gp6";
			this.gp6.Size = new System.Drawing.Size(632, 5);
			this.gp6.TabIndex = 12;
			// 
			// statusStrip
			// 
			this.statusStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(238)))), ((int)(((byte)(244)))));
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBar,
            this.progressBar});
			this.statusStrip.Location = new System.Drawing.Point(0, 618);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.statusStrip.Size = new System.Drawing.Size(842, 22);
			this.statusStrip.TabIndex = 3;
			this.statusStrip.Text = "statusStrip";
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(827, 17);
			this.statusBar.Spring = true;
			this.statusBar.Text = "Please open a volume.";
			this.statusBar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progressBar
			// 
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(130, 16);
			this.progressBar.Visible = false;
			// 
			// trackBarOpacity
			// 
			this.trackBarOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.trackBarOpacity.AutoSize = false;
			this.trackBarOpacity.Location = new System.Drawing.Point(42, 45);
			this.trackBarOpacity.Maximum = 255;
			this.trackBarOpacity.Name = "trackBarOpacity";
			this.trackBarOpacity.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trackBarOpacity.Size = new System.Drawing.Size(20, 80);
			this.trackBarOpacity.TabIndex = 24;
			this.trackBarOpacity.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBarOpacity.Value = 128;
			this.trackBarOpacity.Scroll += new System.EventHandler(this.trackBarOpacity_Scroll);
			// 
			// labelOpacity
			// 
			this.labelOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.labelOpacity.AutoSize = true;
			this.labelOpacity.ForeColor = System.Drawing.Color.Silver;
			this.labelOpacity.Location = new System.Drawing.Point(7, 32);
			this.labelOpacity.Name = "labelOpacity";
			this.labelOpacity.Size = new System.Drawing.Size(43, 13);
			this.labelOpacity.TabIndex = 25;
			this.labelOpacity.Text = "Opacity";
			// 
			// label100Proz
			// 
			this.label100Proz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label100Proz.AutoSize = true;
			this.label100Proz.ForeColor = System.Drawing.Color.Gray;
			this.label100Proz.Location = new System.Drawing.Point(7, 50);
			this.label100Proz.Name = "label100Proz";
			this.label100Proz.Size = new System.Drawing.Size(33, 13);
			this.label100Proz.TabIndex = 26;
			this.label100Proz.Text = "100%";
			// 
			// label0Proz
			// 
			this.label0Proz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label0Proz.AutoSize = true;
			this.label0Proz.ForeColor = System.Drawing.Color.Gray;
			this.label0Proz.Location = new System.Drawing.Point(18, 107);
			this.label0Proz.Name = "label0Proz";
			this.label0Proz.Size = new System.Drawing.Size(21, 13);
			this.label0Proz.TabIndex = 27;
			this.label0Proz.Text = "0%";
			// 
			// colorDialog
			// 
			this.colorDialog.Color = System.Drawing.Color.White;
			// 
			// buttonColor
			// 
			this.buttonColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonColor.BackColor = System.Drawing.Color.DimGray;
			this.buttonColor.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.buttonColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonColor.Location = new System.Drawing.Point(5, 5);
			this.buttonColor.Name = "buttonColor";
			this.buttonColor.Size = new System.Drawing.Size(55, 23);
			this.buttonColor.TabIndex = 28;
			this.buttonColor.UseVisualStyleBackColor = false;
			this.buttonColor.Click += new System.EventHandler(this.buttonColor_Click);
			// 
			// panelBrushSettings
			// 
			this.panelBrushSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.panelBrushSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
			this.panelBrushSettings.Controls.Add(this.textBoxOpacity);
			this.panelBrushSettings.Controls.Add(this.buttonColor);
			this.panelBrushSettings.Controls.Add(this.labelOpacity);
			this.panelBrushSettings.Controls.Add(this.trackBarOpacity);
			this.panelBrushSettings.Controls.Add(this.label100Proz);
			this.panelBrushSettings.Controls.Add(this.label0Proz);
			this.panelBrushSettings.Enabled = false;
			this.panelBrushSettings.Location = new System.Drawing.Point(759, 472);
			this.panelBrushSettings.Name = "panelBrushSettings";
			this.panelBrushSettings.Size = new System.Drawing.Size(65, 128);
			this.panelBrushSettings.TabIndex = 29;
			// 
			// textBoxOpacity
			// 
			this.textBoxOpacity.BackColor = System.Drawing.Color.DimGray;
			this.textBoxOpacity.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxOpacity.ForeColor = System.Drawing.SystemColors.Menu;
			this.textBoxOpacity.Location = new System.Drawing.Point(7, 75);
			this.textBoxOpacity.Name = "textBoxOpacity";
			this.textBoxOpacity.ReadOnly = true;
			this.textBoxOpacity.Size = new System.Drawing.Size(32, 20);
			this.textBoxOpacity.TabIndex = 29;
			this.textBoxOpacity.Text = "50%";
			this.textBoxOpacity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// groupBoxViewMode
			// 
			this.groupBoxViewMode.Controls.Add(this.checkBoxHQ);
			this.groupBoxViewMode.Controls.Add(this.radioButton3D);
			this.groupBoxViewMode.Controls.Add(this.radioButtonSlices);
			this.groupBoxViewMode.Enabled = false;
			this.groupBoxViewMode.ForeColor = System.Drawing.Color.White;
			this.groupBoxViewMode.Location = new System.Drawing.Point(16, 71);
			this.groupBoxViewMode.Name = "groupBoxViewMode";
			this.groupBoxViewMode.Size = new System.Drawing.Size(140, 73);
			this.groupBoxViewMode.TabIndex = 6;
			this.groupBoxViewMode.TabStop = false;
			this.groupBoxViewMode.Text = "View Mode";
			// 
			// checkBoxHQ
			// 
			this.checkBoxHQ.AutoSize = true;
			this.checkBoxHQ.Enabled = false;
			this.checkBoxHQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.checkBoxHQ.Location = new System.Drawing.Point(83, 45);
			this.checkBoxHQ.Name = "checkBoxHQ";
			this.checkBoxHQ.Size = new System.Drawing.Size(44, 17);
			this.checkBoxHQ.TabIndex = 16;
			this.checkBoxHQ.Text = "HQ";
			this.checkBoxHQ.UseVisualStyleBackColor = true;
			this.checkBoxHQ.CheckedChanged += new System.EventHandler(this.checkBoxHQ_CheckedChanged);
			// 
			// radioButton3D
			// 
			this.radioButton3D.AutoSize = true;
			this.radioButton3D.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButton3D.Location = new System.Drawing.Point(11, 42);
			this.radioButton3D.Name = "radioButton3D";
			this.radioButton3D.Size = new System.Drawing.Size(47, 20);
			this.radioButton3D.TabIndex = 1;
			this.radioButton3D.Text = "3D";
			this.radioButton3D.UseVisualStyleBackColor = true;
			this.radioButton3D.CheckedChanged += new System.EventHandler(this.radioButton3D_CheckedChanged);
			// 
			// radioButtonSlices
			// 
			this.radioButtonSlices.AutoSize = true;
			this.radioButtonSlices.Checked = true;
			this.radioButtonSlices.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonSlices.Location = new System.Drawing.Point(11, 18);
			this.radioButtonSlices.Name = "radioButtonSlices";
			this.radioButtonSlices.Size = new System.Drawing.Size(47, 20);
			this.radioButtonSlices.TabIndex = 0;
			this.radioButtonSlices.TabStop = true;
			this.radioButtonSlices.Text = "2D";
			this.radioButtonSlices.UseVisualStyleBackColor = true;
			this.radioButtonSlices.CheckedChanged += new System.EventHandler(this.radioButtonSlices_CheckedChanged);
			// 
			// textBoxSlicePos
			// 
			this.textBoxSlicePos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxSlicePos.Location = new System.Drawing.Point(764, 440);
			this.textBoxSlicePos.Name = "textBoxSlicePos";
			this.textBoxSlicePos.ReadOnly = true;
			this.textBoxSlicePos.Size = new System.Drawing.Size(55, 20);
			this.textBoxSlicePos.TabIndex = 30;
			this.textBoxSlicePos.Text = "50,00%";
			this.textBoxSlicePos.Visible = false;
			// 
			// gp15
			// 
			this.gp15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.gp15.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp15.BackgroundImage")));
			this.gp15.Location = new System.Drawing.Point(824, 481);
			this.gp15.Name = "gp15";
			this.gp15.Size = new System.Drawing.Size(7, 115);
			this.gp15.TabIndex = 23;
			// 
			// gp12
			// 
			this.gp12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.gp12.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp12.BackgroundImage")));
			this.gp12.Location = new System.Drawing.Point(819, 468);
			this.gp12.Name = "gp12";
			this.gp12.Size = new System.Drawing.Size(12, 14);
			this.gp12.TabIndex = 21;
			// 
			// gp13
			// 
			this.gp13.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gp13.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp13.BackgroundImage")));
			this.gp13.Location = new System.Drawing.Point(186, 468);
			this.gp13.Name = "gp13";
			this.gp13.Size = new System.Drawing.Size(633, 5);
			this.gp13.TabIndex = 19;
			// 
			// gp9
			// 
			this.gp9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.gp9.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp9.BackgroundImage")));
			this.gp9.Location = new System.Drawing.Point(818, 595);
			this.gp9.Name = "gp9";
			this.gp9.Size = new System.Drawing.Size(13, 13);
			this.gp9.TabIndex = 18;
			// 
			// gp11
			// 
			this.gp11.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gp11.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp11.BackgroundImage")));
			this.gp11.Location = new System.Drawing.Point(187, 599);
			this.gp11.Name = "gp11";
			this.gp11.Size = new System.Drawing.Size(632, 9);
			this.gp11.TabIndex = 16;
			// 
			// panelRenderer
			// 
			this.panelRenderer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelRenderer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelRenderer.BackColor = System.Drawing.Color.Black;
			this.panelRenderer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.panelRenderer.Location = new System.Drawing.Point(181, 19);
			this.panelRenderer.Name = "panelRenderer";
			this.panelRenderer.Size = new System.Drawing.Size(643, 410);
			this.panelRenderer.TabIndex = 2;
			this.panelRenderer.MouseLeave += new System.EventHandler(this.panelRenderer_MouseLeave);
			this.panelRenderer.MouseEnter += new System.EventHandler(this.panelRenderer_MouseEnter);
			// 
			// gp8
			// 
			this.gp8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.gp8.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp8.BackgroundImage")));
			this.gp8.Location = new System.Drawing.Point(818, 425);
			this.gp8.Name = "gp8";
			this.gp8.Size = new System.Drawing.Size(13, 13);
			this.gp8.TabIndex = 13;
			// 
			// gp7
			// 
			this.gp7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.gp7.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp7.BackgroundImage")));
			this.gp7.Location = new System.Drawing.Point(819, 14);
			this.gp7.Name = "gp7";
			this.gp7.Size = new System.Drawing.Size(12, 14);
			this.gp7.TabIndex = 14;
			// 
			// gp3
			// 
			this.gp3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gp3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp3.BackgroundImage")));
			this.gp3.Location = new System.Drawing.Point(187, 429);
			this.gp3.Name = "gp3";
			this.gp3.Size = new System.Drawing.Size(632, 9);
			this.gp3.TabIndex = 11;
			// 
			// gp2
			// 
			this.gp2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gp2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp2.BackgroundImage")));
			this.gp2.Location = new System.Drawing.Point(824, 27);
			this.gp2.Name = "gp2";
			this.gp2.Size = new System.Drawing.Size(7, 398);
			this.gp2.TabIndex = 10;
			// 
			// groupBox3D
			// 
			this.groupBox3D.Controls.Add(this.checkBoxFilterOutput);
			this.groupBox3D.Controls.Add(this.labelGradientOffset);
			this.groupBox3D.Controls.Add(this.trackBarGradientOffset);
			this.groupBox3D.Controls.Add(this.labelStepSize);
			this.groupBox3D.Controls.Add(this.trackBarStepSize);
			this.groupBox3D.Controls.Add(this.checkBoxPerspektive);
			this.groupBox3D.Controls.Add(this.labelSpecularShine);
			this.groupBox3D.Controls.Add(this.trackBarSpecularSize);
			this.groupBox3D.Controls.Add(this.labelSpecularIntensity);
			this.groupBox3D.Controls.Add(this.labelDiffuseIntensity);
			this.groupBox3D.Controls.Add(this.labelAmbientIntensity);
			this.groupBox3D.Controls.Add(this.trackBarSpecularIntensity);
			this.groupBox3D.Controls.Add(this.trackBarDiffuseIntensity);
			this.groupBox3D.Controls.Add(this.trackBarAmbientIntensity);
			this.groupBox3D.ForeColor = System.Drawing.Color.White;
			this.groupBox3D.Location = new System.Drawing.Point(16, 155);
			this.groupBox3D.Name = "groupBox3D";
			this.groupBox3D.Size = new System.Drawing.Size(140, 394);
			this.groupBox3D.TabIndex = 6;
			this.groupBox3D.TabStop = false;
			this.groupBox3D.Text = "3D settings";
			this.groupBox3D.Visible = false;
			// 
			// checkBoxFilterOutput
			// 
			this.checkBoxFilterOutput.AutoSize = true;
			this.checkBoxFilterOutput.Checked = true;
			this.checkBoxFilterOutput.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxFilterOutput.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.checkBoxFilterOutput.Location = new System.Drawing.Point(11, 173);
			this.checkBoxFilterOutput.Name = "checkBoxFilterOutput";
			this.checkBoxFilterOutput.Size = new System.Drawing.Size(96, 17);
			this.checkBoxFilterOutput.TabIndex = 15;
			this.checkBoxFilterOutput.Text = "Filter output";
			this.checkBoxFilterOutput.UseVisualStyleBackColor = true;
			this.checkBoxFilterOutput.CheckedChanged += new System.EventHandler(this.checkBoxFilterOutput_CheckedChanged);
			// 
			// labelGradientOffset
			// 
			this.labelGradientOffset.AutoSize = true;
			this.labelGradientOffset.Location = new System.Drawing.Point(73, 49);
			this.labelGradientOffset.Name = "labelGradientOffset";
			this.labelGradientOffset.Size = new System.Drawing.Size(58, 13);
			this.labelGradientOffset.TabIndex = 14;
			this.labelGradientOffset.Text = "Grad. Offs.";
			// 
			// trackBarGradientOffset
			// 
			this.trackBarGradientOffset.Location = new System.Drawing.Point(81, 64);
			this.trackBarGradientOffset.Maximum = 1000;
			this.trackBarGradientOffset.Minimum = 1;
			this.trackBarGradientOffset.Name = "trackBarGradientOffset";
			this.trackBarGradientOffset.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trackBarGradientOffset.Size = new System.Drawing.Size(37, 91);
			this.trackBarGradientOffset.TabIndex = 13;
			this.trackBarGradientOffset.TickFrequency = 100;
			this.trackBarGradientOffset.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarGradientOffset.Value = 100;
			this.trackBarGradientOffset.Scroll += new System.EventHandler(this.trackBarGradientOffset_Scroll);
			// 
			// labelStepSize
			// 
			this.labelStepSize.AutoSize = true;
			this.labelStepSize.Location = new System.Drawing.Point(11, 49);
			this.labelStepSize.Name = "labelStepSize";
			this.labelStepSize.Size = new System.Drawing.Size(50, 13);
			this.labelStepSize.TabIndex = 12;
			this.labelStepSize.Text = "Step size";
			// 
			// trackBarStepSize
			// 
			this.trackBarStepSize.Location = new System.Drawing.Point(19, 64);
			this.trackBarStepSize.Maximum = 500;
			this.trackBarStepSize.Minimum = 50;
			this.trackBarStepSize.Name = "trackBarStepSize";
			this.trackBarStepSize.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trackBarStepSize.Size = new System.Drawing.Size(37, 91);
			this.trackBarStepSize.TabIndex = 11;
			this.trackBarStepSize.TickFrequency = 50;
			this.trackBarStepSize.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarStepSize.Value = 50;
			this.trackBarStepSize.Scroll += new System.EventHandler(this.trackBarStepSize_Scroll);
			// 
			// checkBoxPerspektive
			// 
			this.checkBoxPerspektive.AutoSize = true;
			this.checkBoxPerspektive.Checked = true;
			this.checkBoxPerspektive.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxPerspektive.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.checkBoxPerspektive.Location = new System.Drawing.Point(14, 20);
			this.checkBoxPerspektive.Name = "checkBoxPerspektive";
			this.checkBoxPerspektive.Size = new System.Drawing.Size(95, 17);
			this.checkBoxPerspektive.TabIndex = 10;
			this.checkBoxPerspektive.Text = "Perspective";
			this.checkBoxPerspektive.UseVisualStyleBackColor = true;
			this.checkBoxPerspektive.CheckedChanged += new System.EventHandler(this.checkBoxPerspektive_CheckedChanged);
			// 
			// labelSpecularShine
			// 
			this.labelSpecularShine.AutoSize = true;
			this.labelSpecularShine.Location = new System.Drawing.Point(11, 334);
			this.labelSpecularShine.Name = "labelSpecularShine";
			this.labelSpecularShine.Size = new System.Drawing.Size(77, 13);
			this.labelSpecularShine.TabIndex = 9;
			this.labelSpecularShine.Text = "Specular shine";
			// 
			// trackBarSpecularSize
			// 
			this.trackBarSpecularSize.Location = new System.Drawing.Point(8, 349);
			this.trackBarSpecularSize.Maximum = 2000;
			this.trackBarSpecularSize.Minimum = 1;
			this.trackBarSpecularSize.Name = "trackBarSpecularSize";
			this.trackBarSpecularSize.Size = new System.Drawing.Size(125, 37);
			this.trackBarSpecularSize.TabIndex = 8;
			this.trackBarSpecularSize.TickFrequency = 10;
			this.trackBarSpecularSize.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBarSpecularSize.Value = 1300;
			this.trackBarSpecularSize.Scroll += new System.EventHandler(this.trackBarSpecularSize_Scroll);
			// 
			// labelSpecularIntensity
			// 
			this.labelSpecularIntensity.AutoSize = true;
			this.labelSpecularIntensity.Location = new System.Drawing.Point(11, 294);
			this.labelSpecularIntensity.Name = "labelSpecularIntensity";
			this.labelSpecularIntensity.Size = new System.Drawing.Size(90, 13);
			this.labelSpecularIntensity.TabIndex = 7;
			this.labelSpecularIntensity.Text = "Specular intensity";
			// 
			// labelDiffuseIntensity
			// 
			this.labelDiffuseIntensity.AutoSize = true;
			this.labelDiffuseIntensity.Location = new System.Drawing.Point(11, 250);
			this.labelDiffuseIntensity.Name = "labelDiffuseIntensity";
			this.labelDiffuseIntensity.Size = new System.Drawing.Size(81, 13);
			this.labelDiffuseIntensity.TabIndex = 6;
			this.labelDiffuseIntensity.Text = "Diffuse intensity";
			// 
			// labelAmbientIntensity
			// 
			this.labelAmbientIntensity.AutoSize = true;
			this.labelAmbientIntensity.Location = new System.Drawing.Point(11, 207);
			this.labelAmbientIntensity.Name = "labelAmbientIntensity";
			this.labelAmbientIntensity.Size = new System.Drawing.Size(86, 13);
			this.labelAmbientIntensity.TabIndex = 5;
			this.labelAmbientIntensity.Text = "Ambient intensity";
			// 
			// trackBarSpecularIntensity
			// 
			this.trackBarSpecularIntensity.Location = new System.Drawing.Point(8, 308);
			this.trackBarSpecularIntensity.Maximum = 2000;
			this.trackBarSpecularIntensity.Name = "trackBarSpecularIntensity";
			this.trackBarSpecularIntensity.Size = new System.Drawing.Size(125, 37);
			this.trackBarSpecularIntensity.TabIndex = 4;
			this.trackBarSpecularIntensity.TickFrequency = 15;
			this.trackBarSpecularIntensity.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBarSpecularIntensity.Value = 500;
			this.trackBarSpecularIntensity.Scroll += new System.EventHandler(this.trackBarSpecularIntensity_Scroll);
			// 
			// trackBarDiffuseIntensity
			// 
			this.trackBarDiffuseIntensity.Location = new System.Drawing.Point(8, 265);
			this.trackBarDiffuseIntensity.Maximum = 50;
			this.trackBarDiffuseIntensity.Name = "trackBarDiffuseIntensity";
			this.trackBarDiffuseIntensity.Size = new System.Drawing.Size(125, 37);
			this.trackBarDiffuseIntensity.TabIndex = 3;
			this.trackBarDiffuseIntensity.TickFrequency = 30;
			this.trackBarDiffuseIntensity.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBarDiffuseIntensity.Value = 15;
			this.trackBarDiffuseIntensity.Scroll += new System.EventHandler(this.trackBarDiffuseIntensity_Scroll);
			// 
			// trackBarAmbientIntensity
			// 
			this.trackBarAmbientIntensity.Location = new System.Drawing.Point(9, 222);
			this.trackBarAmbientIntensity.Maximum = 100;
			this.trackBarAmbientIntensity.Name = "trackBarAmbientIntensity";
			this.trackBarAmbientIntensity.Size = new System.Drawing.Size(124, 37);
			this.trackBarAmbientIntensity.TabIndex = 2;
			this.trackBarAmbientIntensity.TickFrequency = 10;
			this.trackBarAmbientIntensity.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBarAmbientIntensity.Value = 20;
			this.trackBarAmbientIntensity.Scroll += new System.EventHandler(this.trackBarAmbientIntensity_Scroll);
			// 
			// gp10
			// 
			this.gp10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gp10.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp10.BackgroundImage")));
			this.gp10.Location = new System.Drawing.Point(174, 595);
			this.gp10.Name = "gp10";
			this.gp10.Size = new System.Drawing.Size(13, 13);
			this.gp10.TabIndex = 17;
			// 
			// gp16
			// 
			this.gp16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gp16.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp16.BackgroundImage")));
			this.gp16.Location = new System.Drawing.Point(174, 481);
			this.gp16.Name = "gp16";
			this.gp16.Size = new System.Drawing.Size(7, 115);
			this.gp16.TabIndex = 22;
			// 
			// gp14
			// 
			this.gp14.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gp14.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp14.BackgroundImage")));
			this.gp14.Location = new System.Drawing.Point(174, 468);
			this.gp14.Name = "gp14";
			this.gp14.Size = new System.Drawing.Size(12, 14);
			this.gp14.TabIndex = 20;
			// 
			// gp4
			// 
			this.gp4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gp4.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp4.BackgroundImage")));
			this.gp4.Location = new System.Drawing.Point(175, 425);
			this.gp4.Name = "gp4";
			this.gp4.Size = new System.Drawing.Size(13, 13);
			this.gp4.TabIndex = 12;
			// 
			// gp1
			// 
			this.gp1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.gp1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp1.BackgroundImage")));
			this.gp1.Location = new System.Drawing.Point(175, 27);
			this.gp1.Name = "gp1";
			this.gp1.Size = new System.Drawing.Size(7, 398);
			this.gp1.TabIndex = 9;
			// 
			// gp5
			// 
			this.gp5.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gp5.BackgroundImage")));
			this.gp5.Location = new System.Drawing.Point(175, 14);
			this.gp5.Name = "gp5";
			this.gp5.Size = new System.Drawing.Size(12, 14);
			this.gp5.TabIndex = 13;
			// 
			// toolTipInstant
			// 
			this.toolTipInstant.AutomaticDelay = 5;
			this.toolTipInstant.AutoPopDelay = 1500;
			this.toolTipInstant.BackColor = System.Drawing.Color.SlateGray;
			this.toolTipInstant.ForeColor = System.Drawing.Color.White;
			this.toolTipInstant.InitialDelay = 1;
			this.toolTipInstant.ReshowDelay = 1;
			// 
			// transfer
			// 
			this.transfer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.transfer.BackColor = System.Drawing.Color.Black;
			this.transfer.Device = null;
			this.transfer.Enabled = false;
			this.transfer.GradientBorderCount = 2;
			this.transfer.Location = new System.Drawing.Point(181, 472);
			this.transfer.Name = "transfer";
			this.transfer.Size = new System.Drawing.Size(578, 128);
			this.transfer.TabIndex = 15;
			this.transfer.TransferTexture = null;
			this.transfer.MouseLeave += new System.EventHandler(this.transfer_MouseLeave);
			this.transfer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.transfer_MouseDown);
			this.transfer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.transfer_MouseMove);
			this.transfer.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.transfer_MouseDoubleClick);
			this.transfer.MouseEnter += new System.EventHandler(this.transfer_MouseEnter);
			this.transfer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.transfer_MouseUp);
			// 
			// Volumes
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.LightSlateGray;
			this.ClientSize = new System.Drawing.Size(842, 640);
			this.Controls.Add(this.buttonOpenFile);
			this.Controls.Add(this.groupBox3D);
			this.Controls.Add(this.groupBoxShowSlices);
			this.Controls.Add(this.textBoxSlicePos);
			this.Controls.Add(this.groupBoxViewMode);
			this.Controls.Add(this.panelBrushSettings);
			this.Controls.Add(this.transfer);
			this.Controls.Add(this.gp15);
			this.Controls.Add(this.gp16);
			this.Controls.Add(this.gp12);
			this.Controls.Add(this.gp13);
			this.Controls.Add(this.gp14);
			this.Controls.Add(this.gp9);
			this.Controls.Add(this.gp10);
			this.Controls.Add(this.gp11);
			this.Controls.Add(this.panelRenderer);
			this.Controls.Add(this.gp8);
			this.Controls.Add(this.gp7);
			this.Controls.Add(this.gp6);
			this.Controls.Add(this.gp5);
			this.Controls.Add(this.gp4);
			this.Controls.Add(this.gp3);
			this.Controls.Add(this.gp2);
			this.Controls.Add(this.gp1);
			this.Controls.Add(this.labelSlicePos);
			this.Controls.Add(this.trackBarSlices);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.buttonCancelLoading);
			this.Controls.Add(this.buttonExit);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "Volumes";
			this.Text = "Volumes";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Volumes_FormClosed);
			this.ResizeBegin += new System.EventHandler(this.Volumes_ResizeBegin);
			this.SizeChanged += new System.EventHandler(this.Volumes_SizeChanged);
			this.Activated += new System.EventHandler(this.Volumes_Activated);
			this.ResizeEnd += new System.EventHandler(this.Volumes_ResizeEnd);
			this.groupBoxShowSlices.ResumeLayout(false);
			this.groupBoxShowSlices.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSlices)).EndInit();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarOpacity)).EndInit();
			this.panelBrushSettings.ResumeLayout(false);
			this.panelBrushSettings.PerformLayout();
			this.groupBoxViewMode.ResumeLayout(false);
			this.groupBoxViewMode.PerformLayout();
			this.groupBox3D.ResumeLayout(false);
			this.groupBox3D.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarGradientOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarStepSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSpecularSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSpecularIntensity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarDiffuseIntensity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarAmbientIntensity)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Methods
		/// <summary>
		/// Shows given error-message.
		/// </summary>
		/// <param name="msg">Message (string)</param>
		public static void ShowErrorMsg(string msg)
		{
			// Modal, so it blocks the calling thread until dismissed; LoadFile therefore calls it
			// through Invoke.
			MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Handles specific drawing of this user interface form.
		/// </summary>
		/// <param name="e">Window paint event arguments.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The transfer editor is redrawn with every form paint, including the repaints forced
			// by ResizeRedraw.
			transfer.Refresh();
		}

		/// <summary>
		/// Handles window resizing. Adapts renderer window border anchor.
		/// </summary>
		/// <param name="e">Fields of resize event.</param>
		protected override void OnResize(EventArgs e)
		{
			// Reacts only when the window state changes, not on every size step.
			if (formWindowState != this.WindowState)
			{
				// A minimized form has an almost empty client area, so the anchors are cleared to
				// keep the panel from being shrunk with it; full anchoring returns on restore.
				panelRenderer.Anchor = (WindowState == FormWindowState.Minimized) ? 0 : ALL_ANCHOR;
				formWindowState = WindowState;
			}
			base.OnResize(e);
		}

		/// <summary>
		/// Loads a volume file. Includes histogram calculation and checks for invalid density values.
		/// </summary>
		/// <param name="filename">Complete path of the given volume data file.</param>
		/// <param name="worker">Background worker.</param>
		/// <param name="e">Reporting fields.</param>
		/// <returns>Created volume data.</returns>
		private Volumedata LoadFile(string filename, BackgroundWorker worker, DoWorkEventArgs e)
		{
			FileStream filestream = null;
			try
			{
				// File layout: three little-endian 16-bit sizes (X, Y, Z), then Z*Y*X 16-bit
				// densities with X varying fastest. A file too short for this makes ReadUInt16
				// throw, which lands in the catch block.
				filestream = File.OpenRead(filename);
				BinaryReader binreader = new BinaryReader(filestream);

				Volumedata volume;
				UInt16 X_size = binreader.ReadUInt16();
				UInt16 Y_size = binreader.ReadUInt16();
				UInt16 Z_size = binreader.ReadUInt16();
				// Indexed [z, y, x] to match the order in which the file stores the values.
				UInt16[, ,] values = new UInt16[Z_size, Y_size, X_size];

				// Both histogram fields are reset before reading, so a failed or cancelled load
				// leaves them describing the partial read.
				histogramm = new uint[410];
				modalDensity = 0;
				// Every loop also tests e.Cancel, so once cancellation is seen all three loops
				// stop after the current value.
				for (int k = 0; k < Z_size && !e.Cancel; k++)
				{
					// Progress is reported once per Z slice; with Z_size = 200 and k = 50 this
					// reports 25. A volume with Z_size 0 reports nothing.
					worker.ReportProgress((int)(((float)k / Z_size) * 100));

					for (int j = 0; j < Y_size && !e.Cancel; j++)
					{
						for (int i = 0; i < X_size && !e.Cancel; i++)
						{
							// CancelAsync only sets this flag, and it is polled here once per
							// voxel.
							if (worker.CancellationPending)
							{
								e.Cancel = true;
							}

							values[k, j, i] = binreader.ReadUInt16();
							// Zero densities are not counted, so they never affect the histogram
							// or modalDensity.
							if (values[k, j, i] != 0)
							{
								int index = values[k, j, i] / 10;
								histogramm[index]++;

								if (histogramm[index] > modalDensity)
									modalDensity = histogramm[index];
							}
						}
					}
				}
				// The volume is built with the renderer's device, so the renderer must have been
				// created in the constructor.
				volume = new Volumedata(X_size, Y_size, Z_size, values, renderer.Device);
				// The stored path changes only on success; it feeds the "loaded" status text.
				this.filename = filename;

				return volume;
			}
			catch (Exception error)
			{                
				// This runs on the worker thread, so the status and the message are shown on the UI thread.
				Invoke(new Action(() =>
				{
					statusBar.Text = "Error opening the selected file.";
					ShowErrorMsg(error.Message);
				}));
				// Marking the work as cancelled makes RunWorkerCompleted take its cancel branch,
				// which puts the GUI back into its state before loading.
				e.Cancel = true;
				return null;
			}
			finally
			{
				// The file is closed whether the load succeeded, failed or was cancelled.
				if (filestream != null)
					filestream.Close();
			}
		}

		/// <summary>
		/// Activates several 2D-gui-controls.
		/// </summary>
		/// <param name="enable">True: activate Gui controls; False: deactivate Gui controls.</param>
		private void ActivateSliceGui(bool enable)
		{
			// Enabling here also hides the 3D settings group and disables HQ, so it leaves the
			// window in the 2D layout.
			groupBoxViewMode.Enabled = enable;
			groupBoxShowSlices.Visible = enable;
			labelSlicePos.Visible = enable;
			trackBarSlices.Visible = enable;
			textBoxSlicePos.Visible = enable;

			panelBrushSettings.Enabled = enable;
			transfer.Enabled = enable;

			// Slice controls and 3D controls share one screen position (both groups are placed at
			// 16,155), so exactly one group is shown.
			groupBox3D.Visible = !enable;
			checkBoxHQ.Enabled = !enable;
		}

		/// <summary>
		/// Activates several 3D-gui-controls.
		/// </summary>
		/// <param name="enable">True: activate Gui controls; False: deactivate Gui controls.</param>
		private void Activate3DGui(bool enable)
		{
			// The slice controls are the inverse of the argument. Calling this after
			// ActivateSliceGui settles the shared controls by the 3D flag alone.
			groupBoxShowSlices.Visible = !enable;
			labelSlicePos.Visible = !enable;
			trackBarSlices.Visible = !enable;
			textBoxSlicePos.Visible = !enable;

			groupBox3D.Visible = enable;
			checkBoxHQ.Enabled = enable;
		}

		/// <summary>
		/// Switches mouse-cursor and status- and open-button on or off.
		/// </summary>
		/// <param name="enable">True: Activate; False: Deactivate.</param>
		private void SetStandardGui(bool enable)
		{
			buttonOpenFile.Enabled = enable;
			// The cancel button sits at the same spot as the exit button and is earlier in the
			// control list, so while loading it covers the exit button.
			buttonCancelLoading.Visible = !enable;
			progressBar.Visible = !enable;

			if (enable)
				this.Cursor = Cursors.Arrow;
			else
				this.Cursor = Cursors.WaitCursor;
		}

		/// <summary>
		/// Resets 2d-view with one of the dimensions of the opened volume.
		/// </summary>
		/// <param name="viewDirection">Predefined value of an axis</param>
		private void Set2DViewingDirection(byte viewDirection)
		{
			float aspectRatio = 1.0f;
			// The track bar gets ten steps per voxel along the chosen axis, and the aspect ratio
			// is taken from the other two axes. For a 256x128x64 volume viewed along X the maximum
			// is 2560 and the ratio is 128/64 = 2. An unknown code leaves the maximum unchanged
			// and the ratio at 1.
			switch (viewDirection)
			{
				case X:
					trackBarSlices.Maximum = volumedata.SizeX * 10;
					aspectRatio = (float)volumedata.SizeY / volumedata.SizeZ;
					break;
				case Y:
					trackBarSlices.Maximum = volumedata.SizeY * 10;
					aspectRatio = (float)volumedata.SizeX / volumedata.SizeZ;
					break;
				case Z:
					trackBarSlices.Maximum = volumedata.SizeZ * 10;
					aspectRatio = (float)volumedata.SizeX / volumedata.SizeY;
					break;
			}
			// Rescales the saved fraction to the new maximum: with slicePos 0.5 and maximum 2560
			// the value is 1280.
			trackBarSlices.Value = (int)(trackBarSlices.Maximum * slicePos);
			renderer.SetViewingDirection(viewDirection, aspectRatio);
			renderer.Render();
		}

		/// <summary>
		/// Updates brush settings.
		/// </summary>
		private void UpdateBrushSettings()
		{
			// Takes colour and opacity from the hovered border, so this must run while
			// hoveredGradientBorderIndex still points at the border just pressed.
			gradientColor = transfer.GetColorOf(hoveredGradientBorderIndex);
			buttonColor.BackColor = Color.FromArgb(255, gradientColor);
			trackBarOpacity.Value = gradientColor.A;
			// Opacity shown as a whole percent: alpha 128 gives 128/255*100 = 50.19, shown as
			// "50%".
			this.textBoxOpacity.Text = ((int)((float)trackBarOpacity.Value / 255 * 100.0f)).ToString() + "%";
		}
		#endregion

		#region Background Worker Events
		/// <summary>
		/// Background worker thread to load a file.
		/// </summary>
		private void backgroundWorkerLoad_DoWork(object sender, DoWorkEventArgs e)
		{
			var worker = sender as BackgroundWorker;
			// The file path is the argument given to RunWorkerAsync; null from LoadFile ends up as
			// the result after a failed read.
			e.Result = LoadFile((string)e.Argument, worker, e);
		}

		/// <summary>
		/// What to do when worker thread loads a file.
		/// </summary>
		private void backgroundWorkerLoad_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Runs on the UI thread, so the progress bar can be set directly.
			progressBar.Value = e.ProgressPercentage;
		}

		/// <summary>
		/// What to do when worker thread has loaded a file.
		/// </summary>
		private void backgroundWorkerLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// LoadFile catches its own exceptions, so this branch sees only failures raised
			// outside that try block.
			if (e.Error != null)
			{
				ShowErrorMsg(e.Error.Message);
				return;
			}

			// After a cancel, the GUI goes back to whatever state it had before the load,
			// depending on whether a volume was already open and on the view mode.
			if (e.Cancelled)
			{
				statusBar.Text = "Please open a volume.";
				if (fileOpen)
				{
					ActivateSliceGui(fileOpen);
					Activate3DGui(renderer.Render3D);
				}
				SetStandardGui(true);
				return;
			}

			// From here on the load succeeded, and each step depends on the previous one: data,
			// histogram, texture, then renderer.
			fileOpen = true;
			// Border indices refer to the old transfer function, which is cleared below, so they
			// are reset to none.
			selectedGradientBorderIndex = -1;
			hoveredGradientBorderIndex = -1;
			mouseStartX = -1;

			// update volumedata. get histogramm
			volumedata = (Volumedata)e.Result;
			// Clear, then histogram, then texture: the texture must exist before it is handed to
			// the renderer just below.
			transfer.Clear();
			transfer.UpdateHistogramm(histogramm, modalDensity);
			transfer.GenerateTexture();

			// give renderer the volume 3d texture
			renderer.VolumeTexture = volumedata.VolumeTexture;
			renderer.TransferTexture = transfer.TransferTexture;
			renderer.SetDimensions(volumedata.SizeX, volumedata.SizeY, volumedata.SizeZ);
			renderer.Zoom = 9.0f;

			// initial values
			trackBarAmbientIntensity_Scroll(null, null);
			// The scroll handlers ignore their arguments, so calling them with nulls pushes each
			// track bar's current value into the renderer for the new volume.
			trackBarDiffuseIntensity_Scroll(null, null);
			trackBarSpecularIntensity_Scroll(null, null);
			trackBarSpecularSize_Scroll(null, null);
			trackBarStepSize_Scroll(null, null);
			trackBarGradientOffset_Scroll(null, null);

			statusBar.Text = "\"" + Path.GetFileName(filename) + "\"" + " loaded. Size: X " + volumedata.SizeX +
							 " | Y " + volumedata.SizeY + " | Z " + volumedata.SizeZ;
			if (!renderer.Render3D)
				ActivateSliceGui(true);
			SetStandardGui(true);
			// Shows the current brush colour fully opaque; its alpha is shown separately by the
			// opacity bar.
			buttonColor.BackColor = Color.FromArgb(255, gradientColor);

			// Render
			radioButtonX.Checked = true;
			// Setting Checked raises CheckedChanged only when the value actually changes, so the
			// direct call makes sure the X slice view is set up and rendered even if X was already
			// selected.
			radioButtonX_CheckedChanged(null, null);

			// Begin rendering loop
			renderer.StartRenderThread();
		}
		#endregion

		#region GUI Events
		// Loading Gui-Event
		private void buttonOpenFile_Click(object sender, EventArgs e)
		{
			openFileDialog.FileName = "*.dat";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Disabling the open button prevents a second RunWorkerAsync while the worker is
				// busy, which the BackgroundWorker would reject.
				SetStandardGui(false);
				statusBar.Text = "Loading ...";

				backgroundWorkerLoad.RunWorkerAsync(openFileDialog.FileName);
			}
		}

		private void buttonCancelLoading_Click(object sender, EventArgs e)
		{
			// This only requests cancellation; the GUI is restored later, in RunWorkerCompleted,
			// once LoadFile has stopped.
			backgroundWorkerLoad.CancelAsync();
			buttonCancelLoading.Visible = false;
		}

		private void buttonExit_Click(object sender, EventArgs e)
		{
			// Closing the main window raises FormClosed, which ends the render thread; under Mono,
			// Application.Exit closes the forms without raising it.
			Close();
		}

		// renderoptions
		private void radioButtonSlices_CheckedChanged(object sender, EventArgs e)
		{
			ActivateSliceGui(true);
			// Switches the renderer out of 3D mode and draws the slice view once.
			renderer.Render3D = false;
			renderer.Render();
		}

		private void radioButton3D_CheckedChanged(object sender, EventArgs e)
		{
			Activate3DGui(true);
			renderer.Render3D = true;
			renderer.PreRender(true);
		}

		private void checkBoxHQ_CheckedChanged(object sender, EventArgs e)
		{
			renderer.HighQuality = checkBoxHQ.Checked;
			// Perspective cannot be toggled while HQ is on.
			checkBoxPerspektive.Enabled = !checkBoxHQ.Checked;
		}

		private void radioButtonX_CheckedChanged(object sender, EventArgs e)
		{
			Set2DViewingDirection(X);
		}

		private void radioButtonY_CheckedChanged(object sender, EventArgs e)
		{
			Set2DViewingDirection(Y);
		}

		private void radioButtonZ_CheckedChanged(object sender, EventArgs e)
		{
			Set2DViewingDirection(Z);
		}

		// Slice-Scroll
		private void trackBarSlices_Scroll(object sender, EventArgs e)
		{
			// Converts the track-bar step back to a fraction: value 1280 of 2560 gives 0.5, shown
			// as "50.00%" (the N2 separator follows the current culture).
			slicePos = (float)trackBarSlices.Value / trackBarSlices.Maximum;
			textBoxSlicePos.Text = (slicePos * 100.0f).ToString("N2") + "%";
			renderer.SlicePos = slicePos;
			renderer.Render();
		}
		
		//Transfer + Rendering
		#region Brush setting

		private void buttonColor_Click(object sender, EventArgs e)
		{
			colorDialog.FullOpen = true;
			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				// Only the RGB comes from the dialog; the alpha stays as set by the opacity bar.
				gradientColor = Color.FromArgb(gradientColor.A, colorDialog.Color);
				buttonColor.BackColor = Color.FromArgb(255, gradientColor);

				// With a selected border, the border is updated, then the texture is rebuilt and
				// passed to the renderer; without one, only the brush colour changes.
				if (selectedGradientBorderIndex != -1)
				{
					transfer.UpdateGradientBorder(selectedGradientBorderIndex, gradientColor);
					transfer.Refresh();

					transfer.GenerateTexture();
					renderer.TransferTexture = transfer.TransferTexture;
					renderer.PreRender(false);
				}
			}
			trackBarOpacity.Focus();
		}

		private void trackBarOpacity_Scroll(object sender, EventArgs e)
		{
			// Opacity is the alpha byte, 0 to 255, and it keeps the brush's RGB.
			gradientColor = Color.FromArgb(trackBarOpacity.Value, gradientColor);
			buttonColor.BackColor = Color.FromArgb(255, gradientColor);
			this.textBoxOpacity.Text =  ((int)((float)trackBarOpacity.Value / 255 * 100.0f)).ToString() + "%";
			
			// Same update chain as after a colour change: border, redraw, new texture, renderer.
			if (selectedGradientBorderIndex != -1)
			{
				transfer.UpdateGradientBorder(selectedGradientBorderIndex, gradientColor);
				transfer.Refresh();

				transfer.GenerateTexture();
				renderer.TransferTexture = transfer.TransferTexture;
				renderer.PreRender(false);
			}
		}
		#endregion

		#region fancy cursor stuff
		private void panelRenderer_MouseEnter(object sender, EventArgs e)
		{
			// The hand cursor is shown only in 3D mode; in slice mode the cursor stays as it is.
			if (renderer.Render3D)
				this.Cursor = Cursors.Hand;
		}

		private void panelRenderer_MouseLeave(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}
		#endregion

		#region transfer-mouseclick-events
		private void transfer_MouseMove(object sender, MouseEventArgs e)
		{
			// While the button is held the hovered index is not re-detected, so a drag stays on
			// its border.
			if (!mouseDown)
				hoveredGradientBorderIndex = transfer.MouseOverGradientBorder(e.X, mouseBorderDraggingBounds);
			transfer.HoveredGradientBorderIndex = hoveredGradientBorderIndex;

			// The first and last borders get a hand cursor, the inner ones a horizontal resize
			// cursor.
			if (hoveredGradientBorderIndex != -1)
			{
				// change cursor
				if (hoveredGradientBorderIndex != 0 && hoveredGradientBorderIndex != transfer.GradientBorderCount - 1)
					this.Cursor = Cursors.SizeWE;
				else
					this.Cursor = Cursors.Hand;

				// disable add area mode
				transfer.DisableMarkingBorders();
				// Once set, this stays true until the mouse is released, because it is cleared
				// below only while no button is held.
				mouseOverGradientBorder = true;
			}
			else if(!mouseDown)
				mouseOverGradientBorder = false;

			// repositioning selected border
			if (mouseDown &&
				mouseOverGradientBorder &&
				e.X > mouseBorderDraggingBounds[0] &&
				e.X < mouseBorderDraggingBounds[1] &&
				e.Button == MouseButtons.Left)
			{
				// A border moves only while the cursor is strictly inside the bounds filled in
				// during hovering.
				transfer.RepositionGradientBorder(hoveredGradientBorderIndex, e.X);
			}

			// create new area
			if (mouseDown && !mouseOverGradientBorder && e.Button == MouseButtons.Left)
			{
				// A drag that started away from a border marks a new area from the press position
				// to the cursor, in the current brush colour.
				transfer.SetMarkingBorders(e.X, mouseStartX);
				transfer.SetMarkingArea(e.X, mouseStartX, gradientColor);
			}

			// turn off new area mode
			if (!mouseDown && !mouseOverGradientBorder)
			{
				// -1 as the second argument means there is no start point, so only the cursor
				// position is marked.
				transfer.SetMarkingBorders(e.X, -1);
				this.Cursor = Cursors.Arrow;
			}

			transfer.Refresh();
		}

		private void transfer_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Selects whatever border is hovered, possibly -1. With -1 the colour dialog
				// changes only the brush.
				selectedGradientBorderIndex = hoveredGradientBorderIndex;
				buttonColor_Click(null, null);
			}
		}

		private void transfer_MouseDown(object sender, MouseEventArgs e)
		{
			mouseDown = true;
			// Stored for MouseMove and MouseUp, which compare it with later positions to tell a
			// drag from a click.
			mouseStartX = e.X;

			// select gradient
			if (mouseOverGradientBorder && mouseStartX == e.X && e.Button == MouseButtons.Left)
			{
				// The field and the control's property are set together, so both always name the
				// same border.
				transfer.SelectedGradientBorderIndex = selectedGradientBorderIndex = hoveredGradientBorderIndex;
				UpdateBrushSettings();
				transfer.Refresh();
			}
			else
				transfer.SelectedGradientBorderIndex = selectedGradientBorderIndex = -1;

			// create new area
			if (!mouseOverGradientBorder && e.Button == MouseButtons.Left)
				transfer.SetMarkingBorders(e.X, -1);
		}

		/// <summary>
		/// On release, one of three cases rebuilds the texture. A left drag of nonzero width away
		/// from a border adds a colour area. A right click on a border removes it. A left release
		/// on a border finishes a move.
		/// </summary>
		private void transfer_MouseUp(object sender, MouseEventArgs e)
		{
			// create new color area
			if (!mouseOverGradientBorder && mouseStartX != e.X && e.Button == MouseButtons.Left)
			{
				// mouseStartX differs from e.X here, so a plain click adds no zero-width area.
				transfer.CreateColorArea(mouseStartX, e.X);
				transfer.DisableColorArea();
				transfer.GenerateTexture();
				renderer.TransferTexture = transfer.TransferTexture;
				renderer.PreRender(false);
			}
			// remove selected gradient border
			else if (mouseOverGradientBorder && e.Button == MouseButtons.Right)
			{
				transfer.RemoveGradientBorder(hoveredGradientBorderIndex);
				transfer.GenerateTexture();
				renderer.TransferTexture = transfer.TransferTexture;
				renderer.PreRender(false);
			}
			// move gradient but recreate transfer because of potential color change
			else if (mouseOverGradientBorder && e.Button == MouseButtons.Left)
			{
				transfer.GenerateTexture();
				renderer.TransferTexture = transfer.TransferTexture;
				renderer.PreRender(false);
			}
			transfer.Refresh();

			// Both flags are cleared on every release, ending any drag or marking.
			mouseDown = false;
			mouseOverGradientBorder = false;
		}

		private void transfer_MouseLeave(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Arrow;
			// Leaving the control removes any marking guides, so none remain drawn while the mouse
			// is elsewhere.
			transfer.DisableMarkingBorders();
			transfer.Refresh();
			renderer.Focus();
		}

		private void transfer_MouseEnter(object sender, EventArgs e)
		{
			trackBarOpacity.Focus();
		}
		#endregion
		#endregion

		#region 3D-Settings scroll events
		private void trackBarAmbientIntensity_Scroll(object sender, EventArgs e)
		{
			// Range 0 to 100 maps to 0 to 1; the default 20 gives 0.2.
			renderer.AmbientIntensity = (float)trackBarAmbientIntensity.Value / 100;
			// The tooltip shows the value read back from the renderer, not the raw track-bar step.
			toolTipInstant.SetToolTip(trackBarAmbientIntensity, "" + renderer.AmbientIntensity);
		}

		private void trackBarDiffuseIntensity_Scroll(object sender, EventArgs e)
		{
			// Range 0 to 50 maps to 0 to 5; the default 15 gives 1.5.
			renderer.DiffuseIntensity = (float)trackBarDiffuseIntensity.Value / 10;
			toolTipInstant.SetToolTip(trackBarDiffuseIntensity, "" + renderer.DiffuseIntensity);
		}

		private void trackBarSpecularIntensity_Scroll(object sender, EventArgs e)
		{
			// Passed unscaled: range 0 to 2000, default 500.
			renderer.SpecularIntensity = trackBarSpecularIntensity.Value;
			toolTipInstant.SetToolTip(trackBarSpecularIntensity, "" + renderer.SpecularIntensity);
		}

		private void trackBarSpecularSize_Scroll(object sender, EventArgs e)
		{
			// Range 1 to 2000 maps to 0.01 to 20; the default 1300 gives 13.
			renderer.SpecularSize = (float)trackBarSpecularSize.Value / 100;
			toolTipInstant.SetToolTip(trackBarSpecularSize, "" + renderer.SpecularSize);
		}

		private void trackBarStepSize_Scroll(object sender, EventArgs e)
		{
			// Range 50 to 500 maps to 0.005 to 0.05; the default 50 gives 0.005.
			renderer.StepSize = (float)trackBarStepSize.Value / 10000;
			toolTipInstant.SetToolTip(trackBarStepSize, "" + renderer.StepSize);
		}
		
		private void trackBarGradientOffset_Scroll(object sender, EventArgs e)
		{
			// Passed unscaled: range 1 to 1000, default 100.
			renderer.GradientOffset = trackBarGradientOffset.Value;
			toolTipInstant.SetToolTip(trackBarGradientOffset, "" + renderer.GradientOffset);
		}
		#endregion
		#region 3D Checkbox-Events
		private void checkBoxPerspektive_CheckedChanged(object sender, EventArgs e)
		{
			renderer.RenderPerspective = this.checkBoxPerspektive.Checked;
		}
		
		private void checkBoxFilterOutput_CheckedChanged(object sender, EventArgs e)
		{
			renderer.FinalFiltering = checkBoxFilterOutput.Checked;
		}
		#endregion
		
		#region Mainwindow Events
		/// <summary>
		/// Kills Rendering thread when closing the application.
		/// </summary>
		private void Volumes_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Ends the render loop started after a successful load.
			renderer.KillRenderThread();
		}

		/// <summary>
		/// Disables rerendering while resizing.
		/// </summary>
		private void Volumes_ResizeBegin(object sender, EventArgs e)
		{
			// Set here and read by Volumes_SizeChanged, which skips re-rendering while it is true.
			resizing = true;
		}

		/// <summary>
		/// Enables and triggers rerendering when the major resizing part is done.
		/// </summary>
		private void Volumes_ResizeEnd(object sender, EventArgs e)
		{
			resizing = false;
			renderer.PreRender(true);
		}

		/// <summary>
		/// Rerender when the window is in focus (may be out focus after minimize).
		/// </summary>
		private void Volumes_Activated(object sender, EventArgs e)
		{
			renderer.PreRender(true);
		}

		/// <summary>
		/// Update resized GUI (if maximized or auto resized).
		/// </summary>
		private void Volumes_SizeChanged(object sender, EventArgs e)
		{
			// Drag resizes only re-render at ResizeEnd. Maximize and restore do not raise
			// ResizeBegin, so they re-render here. Under a font other than the designer's the form is
			// already scaled in InitializeComponent, before the renderer exists.
			if (!resizing && renderer != null)
				renderer.PreRender(true);
		}
		#endregion
	}
}
