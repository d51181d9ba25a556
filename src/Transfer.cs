using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;
using Microsoft.DirectX.Direct3D;


namespace Volumerenderer
{
/// <summary>
/// Übersicht der Zuordnung zwischen Dichtewerten und Farben bzw. Intensitäten im 2D-Transfer-Fenster.
/// </summary>
class Transfer:Panel
{

    private uint modalDensity;
	//gibt an, ob bereits Histogrammdaten gesetzt wurden
	private bool isHistogrammSet;
	//lineares Array für das graphische Histogramm der Dichteverteilung
	private uint[] histogramm = new uint[410]; 
	//Index einer Linie links von der ein Markierungsbereich beginnt bzw. endet
	private int markingLineStart = -1, markingLineEnd = -1;
	//Bereich der farblich im oberen Gradientenband markiert werden soll
	private int areaStart = -1, areaEnd = -1;
	//Index des von der Maus überfahrenen bzw.selektierten Balkenzaumendes
	private int hoveredGradientBorderIndex = -1, selectedGradientBorderIndex = -1;
	//Anzahl von GradientBorders im 1. Banden
	private int gradientBorderCount = 2;
	//Bereich der Transfertextur
	private System.Drawing.Rectangle textureRect = new Rectangle(0, 0, 4096, 1);
	//Breite der Textur
	private float transferTextureWidth = 4096;
	//enthält Punkte des Histogramms
	private PointF[] histogrammPoints = new PointF[413];
	//Dictionary für Gradienten
	private SortedList gradientColors = new SortedList();
	//Hier werden orthogonal zur Wertskala Linien eingezeichnet.
	private Pen linePen = new Pen(Color.FromArgb(128, Color.Turquoise));
	//Pen für Histogrammlinie
	private System.Drawing.Pen histogrammLinePen = new Pen(Color.FromArgb(200, Color.White));
	//Pen für Balkenenden
	private System.Drawing.Pen gradientBorderPen = new Pen(Color.FromArgb(128, Color.Turquoise));
	//Pen für selektiertes Balkenende
	private System.Drawing.Pen selectedGradientBorderPen = new Pen(Color.FromArgb(192, Color.White));
	//Pen zur Hervorhebung eines Balkenendes wenn die Maus darüber hinausläuft
	private System.Drawing.Pen hoveredGradientBorderPen = new Pen(Color.FromArgb(128, Color.White));
	//Pen für Rasterlinien im Hintergrund
    private System.Drawing.Pen backgroundRasterPen = new Pen(System.Drawing.Color.FromArgb(55, 55, 55));
	//Brush für den markierten Bereich und die Farbe neuer Gradienten
	private System.Drawing.SolidBrush gradientBrush = new SolidBrush(Color.FromArgb(128, Color.White));
	//Brush für die Fläche der Dichteverteilung im Histogramm
	private System.Drawing.Drawing2D.LinearGradientBrush histogrammBackgroundBrush
		= new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, 10, 100), Color.FromArgb(60, 60, 60), Color.FromArgb(0, 0, 0), 90);
	//nach jedem resizen des Panels wird die aktuelle Breite neu gelesen
	private float width;
	//DIRECTX-Geräteobjekt
	private Device device;
	//DIRECTX-Transferfuntion-Textur
	private Texture transferTexture;
	
        
	
	/// <summary>
	/// Initialisiert die Felder und den Hintergrund des Fensters
	/// </summary>
	public Transfer()
	{
		width = this.Width;
		//initialiser Gradient
		gradientColors.Add(0.0, Color.FromArgb(0, 255, 255, 255));
		gradientColors.Add(1.0, Color.FromArgb(255, 255, 255, 255));
		gradientBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
		hoveredGradientBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
	}


	/// <summary>
	/// Setzt den Gradienten auf den Ausgangszustand zurück und gibt die Transfertextur frei
	/// </summary>
	public void Clear()
	{
		// The gradient is reset to transparent white at 0 and opaque white at 1, and the counter
		// is resynchronised with it. The disposed texture reference stays set.
		gradientColors.Clear();
		gradientColors.Add(0.0, Color.FromArgb(0, 255, 255, 255));
		gradientColors.Add(1.0, Color.FromArgb(255, 255, 255, 255));
		gradientBorderCount = 2;
		hoveredGradientBorderIndex = -1;
		selectedGradientBorderIndex = -1;
		if (transferTexture != null)
			transferTexture.Dispose();
	}


	/// <summary>
	/// Versieht das Control mit neuen Histogrammdaten
	/// </summary>
	/// <param name="histogramm">lineare Histogrammdaten mit Dichteverteilung des Volumens</param>
	/// <param name="modalDensity">Eingabeparameter zur Normalisierung des Histogramms</param>
    public void UpdateHistogramm(uint[] histogramm, uint modalDensity)
    {
        this.histogramm = histogramm;
        this.modalDensity = modalDensity;
        this.isHistogrammSet = true;
		//Histogramm ausgeben
        this.Refresh();
    }


	/// <summary>
	///  Koordinaten für die Position der orthogonalen Markierungen auf den Tranferfensterkanten werden gesetzt.
	/// </summary>
	/// <param name="markingLineStart">X-Index/absolute-X-Position</param>
	/// <param name="markingLineEnd">X-Index/absolute-X-Position</param>
	public void SetMarkingBorders(int markingLineStart, int markingLineEnd)
	{
		this.markingLineStart = markingLineStart;
		this.markingLineEnd = markingLineEnd;
	}


	/// <summary>
	/// Koordinaten des im oberen Gradientenband zu markierenden Bereichs setzen.
	/// </summary>
	/// <param name="start">X-Index/absolute-X-Position</param>
	/// <param name="end">X-Index/absolute-X-Position</param>
	public void SetMarkingArea(int start, int end, Color color)
	{
		// start and end are stored in order, so the area can be selected in either direction.
		this.areaStart = (start < end) ? start : end;
		this.areaEnd = (start > end) ? start : end;

		gradientBrush.Color = color;
	}


	/// <summary>
	/// verschiebt eine GradientBorder an eine neue Position
	/// </summary>
	/// <param name="index">Index</param>
	/// <param name="mousePos">absolute X-Position</param>
	public void RepositionGradientBorder(int index, int mousePos)
	{
		// The position is turned into a key from 0 to 1 over the panel width, for example 200 /
		// 400 = 0.5. If that key already exists, nothing moves, because SortedList keys must be
		// unique.
		double newDensity = (double)mousePos / this.width;
		if (!gradientColors.Contains(newDensity))
		{
			Color oldColor = (Color)gradientColors.GetByIndex(index);
			// The key is the sort order, so it cannot be changed in place. The entry is removed
			// and added again, and its index may change as a result.
			gradientColors.RemoveAt(index);
			gradientColors.Add(newDensity, oldColor);
		}
	}


	/// <summary>
	/// Farbraum zwischen zwei Dichten mit beliebiger Farbe ausfüllen.
	/// Die Farbe entspricht der momentan gewählten Farbe im 2D-Tranfer.
	/// </summary>
	/// <param name="start">X-Index/Voxeldichte</param>
	/// <param name="end">X-Index/Voxeldichte</param>
	public void CreateColorArea(double start, double end)
	{
		double normalizedStart = start / this.width;
		double normalizedEnd = end / this.width;
		
		// The new keys are only accepted when both ends lie at least one pixel inside the panel
		// edges and neither end already exists. Every other case, including a position at the
		// edge, shows the same message about an existing gradient.
		if (!gradientColors.ContainsKey(normalizedStart) && !gradientColors.ContainsKey(normalizedEnd) && start>=1 && start<=width-2 && end>=1 && end<=width-2)
		{
			gradientColors.Add(normalizedStart, this.gradientBrush.Color);
			gradientColors.Add(normalizedEnd, this.gradientBrush.Color);
			// Adding the second key throws if start equals end, because both keys would then be
			// identical.
			gradientBorderCount += 2;
		}
		else
			MessageBox.Show
				("There is already a gradient on the exact position you selected." + "\n" 
				+ "Please modify the existing gradient instead."
				, "Could not insert gradient"
				, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	}


	/// <summary>
	/// markierte Fensterkante wieder normal zeichnen
	/// </summary>
	public void DisableMarkingBorders()
	{
		this.markingLineStart = this.markingLineEnd = -1;
	}


	/// <summary>
	/// Hervorhebung des Bereichs im Gradienten aufheben
	/// </summary>
	public void DisableColorArea()
	{
		this.areaStart = this.areaEnd = -1;
	}


	/// <summary>
	/// prüft ob eine Maus sich über einer der im Transferfenster befindlichen Gradient-Balken Grenze befindet
	/// </summary>
	/// <param name="mouseX">X-Position der Maus</param>
	/// <param name="borders">in diesem Array sind die Nachbarn des selektierten BalkenEndes gespeichert</param>
	/// <returns>Index der Balkengrenze oder -1 falls nichts Markiert wird</returns>
	public int MouseOverGradientBorder(int mouseX, int[] borders)
	{
		//alle GradientBorders durchgehen und testen ob eine Maus drüber liegt
		for (int i = 0; i < this.gradientColors.Count; i++)
		{
			double current = (double)this.gradientColors.GetKey(i);
			int bmpCurrent = (int)(current * this.width);
			
			//Vergleich der Maus- mit der GradientBorderposition + Toleranz in pixeln
			if (bmpCurrent - 6 < mouseX && bmpCurrent + 6 > mouseX)
			{
				//Nachbarn der markierten Grenze ermitteln
				if (i == 0)
				{
					// borders receives the allowed drag range for the hit stop, as pixel positions
					// of its neighbours. The first stop gets -1..1, and the last stop gets
					// width-1..width+1, which in effect pins both end stops.
					borders[0] = -1;
					borders[1] = 1;
				}
				else
					if (i + 1 == this.gradientColors.Count)
					{
						borders[0] = (int)this.width - 1;
						borders[1] = (int)this.width + 1;
					}
					else
					{
						borders[0] = (int)((double)this.gradientColors.GetKey(i - 1) * this.width);
						// When the right neighbour is the final stop, the limit becomes width-1
						// instead of width, which matches the one-pixel shift used when that stop
						// is drawn.
						if (i + 2 == this.gradientColors.Count)
							borders[1] = (int)this.width - 1;
						else
							borders[1] = (int)((double)this.gradientColors.GetKey(i + 1) * this.width);
					}
				//Index der GradientBorder die markiert sein soll wird zurückgegeben
				return i;
			}
		}
		//Indexwert für den negativen Balkengrenzen-Markierungsfall
		return -1;
	}


	/// <summary>
	/// entfernt eine spezifische Grenze eines Gradient-Balkens
	/// </summary>
	/// <param name="selectedGradientBorderIndex">Index der Grenze</param>
	public void RemoveGradientBorder(int selectedGradientBorderIndex)
	{
		// The first and last stops, at 0 and 1, can never be removed. This relies on
		// gradientBorderCount matching gradientColors.Count.
		if (selectedGradientBorderIndex != 0 && selectedGradientBorderIndex != this.gradientBorderCount-1) 
		{
			this.gradientColors.RemoveAt(selectedGradientBorderIndex);
            this.gradientBorderCount--;
		}
	}


	/// <summary>
	/// Farbe des Balkens links einer Grenze erfragen
	/// </summary>
	/// <param name="selectedGradientBorderIndex">Index der Grenze</param>
	/// <returns>Farbe links der spez. Grenze</returns>
	public Color GetColorOf(int selectedGradientBorderIndex)
	{
		return (Color)this.gradientColors.GetByIndex(selectedGradientBorderIndex);
	}


	/// <summary>
	/// Farbe links einer Grenze neu einfärben
	/// </summary>
	/// <param name="selectedGradientBorderIndex">Index der Grenze</param>
	/// <param name="gradientColor">Farbe links der spez. Grenze</param>
	public void UpdateGradientBorder(int selectedGradientBorderIndex, Color gradientColor)
	{
		this.gradientColors.SetByIndex(selectedGradientBorderIndex, gradientColor);
	}


	/// <summary>
	/// Textur für DirectX generieren, um Farben zwischen 2 Gradientbalkengrenzen zu binden
	/// </summary>
	public void GenerateTexture()
	{
		//Textur direkt in eine Bitmap der Texturgröße (4096 x 1) zeichnen, deren Pixel Direct3D bekommt
		Bitmap textureBitmap = new Bitmap(this.textureRect.Width, this.textureRect.Height);
		Graphics g = Graphics.FromImage(textureBitmap);
		this.DrawGradients(g);
		g.Dispose();

		// device must already be set through the Device property.
		//die vorige Textur freigeben, bevor die neue sie ersetzt
		if (this.transferTexture != null)
			this.transferTexture.Dispose();
		this.transferTexture = new Texture(this.device, textureBitmap, Usage.None, Pool.Managed);
		//die Textur hat die Pixel übernommen
		textureBitmap.Dispose();
	}


	
	/// <summary>
	///  zeichnet die Balkengrenzen des Gradienten
	/// </summary>
	/// <param name="g">g</param>
	private void DrawGradientBorders(Graphics g)
	{
		for (int j = 0; j < this.gradientColors.Count; j++)
		{
			int borderPos = (int)((double)this.gradientColors.GetKey(j) * this.width);
			// The last stop is at key 1.0, which maps to x = width, one pixel outside the panel.
			// It is drawn one pixel to the left so that it stays visible.
			if (j + 1 == this.gradientColors.Count)
				borderPos--;
			
			if (j == this.selectedGradientBorderIndex)
				g.DrawLine(this.selectedGradientBorderPen, borderPos, 0, borderPos, 128);
			else if (j == this.hoveredGradientBorderIndex)
				g.DrawLine(this.hoveredGradientBorderPen, borderPos, 0, borderPos, 128);
			else
				g.DrawLine(this.gradientBorderPen, borderPos, 0, borderPos, 128);
		}
	}


	/// <summary>
	/// zeichnet Gradientbalken der 2D-Transferfunktion
	/// </summary>
	/// <param name="g"></param>
	private void DrawGradients(Graphics g)
	{
		//linke Grenze des aktuellen Gradientbalkens
		int x1 = 0;
		//rechte Grenze des aktuellen Gradientbalkens
		int x2 = 0;
		
		// Each pass fills one bar from key j to key j+1 in texture space, 4096 wide. With keys 0,
		// 0.25, 1 the bars span x 0..1024 and 1024..4096. x1 carries the previous right edge
		// forward.
		for (int j = 0; j + 1 < this.gradientColors.Count; j++)
		{
			// definiert den Bereich des Balkens in dem der Farbübergang stattfindet
			x2 = (int)((double)this.gradientColors.GetKey(j + 1) * transferTextureWidth);
			// The clip rectangle starts one pixel right of x1 so that neighbouring bars never
			// paint the shared pixel twice. The brush rectangle one line below starts at x1 and is
			// one pixel wider.
			Rectangle fromXtoX = new Rectangle(x1 + 1, 0, x2 - x1, 128);
			Rectangle fromXtoXminus = new Rectangle(x1, 0, x2 - x1 + 1, 128);
			
			//der Balken
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush
				(fromXtoXminus
				, (Color)this.gradientColors.GetByIndex(j)
				, (Color)this.gradientColors.GetByIndex(j + 1)
				, 0.0f);

			//aktuellen Clipbereich merken und auf den Balken beschränken
			RectangleF previousClip = g.ClipBounds;
			// The bar is clipped and then the old clip is restored, so that the fill cannot spill
			// into the next bar.
			g.SetClip(fromXtoX);

			//x-te Balken malen
			g.FillRectangle(linearGradientBrush, fromXtoXminus);
			linearGradientBrush.Dispose();

			g.SetClip(previousClip);
			
			x1 = x2;
		}
		
	}



	/// <summary>
	/// zeichnet Histogramm der Dichteverteilung
	/// </summary>
	/// <param name="g"></param>
	private void DrawHistogramm(Graphics g)
	{
    
        this.histogrammPoints[0].X = 0;
        // Heights are normalised so that a count equal to modalDensity reaches y = 0 and an empty
        // bin stays at y = 100. A modalDensity of 0 gives infinity or NaN for the height. The
        // histogram must hold at least 410 entries.
        this.histogrammPoints[0].Y = 100 - (float)this.histogramm[0] / this.modalDensity * 100;

        //x-Achse auf die Texturbreite strecken, Höhe mit modalDensity normalisieren
        for (int j = 1; j < 410; j++)
        {
        	// The 410 bins are stretched across the texture width, for example bin 205 lands at
        	// 2048. OnPaint later scales this down to the panel width.
        	histogrammPoints[j].X = j / 410.0F * this.transferTextureWidth;
            histogrammPoints[j].Y = 100 - (float)this.histogramm[j] / this.modalDensity * 100;
        }

		// Gesamtpolygon aufbauen, welche Kurve ausfüllen soll
		histogrammPoints[410].X = transferTextureWidth;
		// Points 410 to 412 close the curve along the top edge, at y = -1, so the fill covers the
		// area above the histogram line.
		histogrammPoints[410].Y = histogrammPoints[409].Y;

		histogrammPoints[411].X = transferTextureWidth;
		histogrammPoints[411].Y = -1;

		histogrammPoints[412].X = 0;
		histogrammPoints[412].Y = -1 ;

		//Fläche der Histogrammdarstellung füllen
		g.FillClosedCurve(this.histogrammBackgroundBrush, histogrammPoints, FillMode.Winding, 0.5F);
		//weiche Paintmethode
		g.SmoothingMode = SmoothingMode.HighQuality;
		//weiße Linie
		g.DrawClosedCurve(this.histogrammLinePen, histogrammPoints, 0.5F, FillMode.Winding);
		//Paintmethode zurück
		g.SmoothingMode = SmoothingMode.None;
	}


	/// <summary>
	/// Zeichnet im Hintergrund eine Rasterung
	/// </summary>
	/// <param name="g">Wohin</param>
	private void DrawBackground(Graphics g)
	{
		//vertikal
		for (int x = 9; x < this.width; x += 10)
			g.DrawLine(this.backgroundRasterPen, x, 0, x, 128);
		//horizontal
		for (int y = 9; y < 128; y += 10)
			g.DrawLine(this.backgroundRasterPen, 0f, y, this.width, y);
	}


	/// <summary>
	/// Paint Event für das 2D-Panel
	/// In dieser Methode werden die eigentlichen Zeichenvorgänge aufgerufen.
	/// </summary>
	/// <param name="e">***</param>
	protected override void OnPaint(PaintEventArgs e)
	{
		// width is refreshed on every paint. Positions computed by the other methods use the width
		// from the last paint.
		this.width = this.Width;

		//Permanente Darstellung von Gradienten begründet sich darauf, dass eine Bitmap gezeichnet wird.
		//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnwxp/html/twodbuffgrx.asp
		BufferedGraphicsContext currentContext;
		BufferedGraphics myBuffer;

		currentContext = BufferedGraphicsManager.Current;
		// Everything is drawn into an off-screen buffer and copied to the panel once at the end,
		// which avoids flicker. OnPaintBackground is left empty for the same reason.
		Graphics panelGraphics = CreateGraphics();
		myBuffer = currentContext.Allocate(panelGraphics, DisplayRectangle);

		//Graphics-Objekt: Repräsentant aller Zeichenvorgänge
		Graphics bufferGraphics = myBuffer.Graphics;
		//Puffer mit der Hintergrundfarbe füllen, unter Mono ist er sonst durchsichtig
		bufferGraphics.Clear(this.BackColor);

		this.DrawBackground(bufferGraphics);

		// wird erst gezeichnet wenn Histogramm vorhanden
		if (this.isHistogrammSet)
		{
			//Darstellungsanpassung von Gradient und Histogramm auf die TransferTexturbreite
			bufferGraphics.ScaleTransform(this.width / this.transferTextureWidth, 1.0f);
			this.DrawGradients(bufferGraphics);
			this.DrawHistogramm(bufferGraphics);
			bufferGraphics.ResetTransform();

			this.DrawGradientBorders(bufferGraphics);
		}

		//Fläche an der Stelle einfärben
		if (areaStart != -1 && areaEnd != -1)
		{
			// The marked area is drawn as a 28-pixel-high strip starting at y = 100.
			// SetMarkingArea orders start and end, so the width is never negative.
			bufferGraphics.FillRectangle(this.gradientBrush, areaStart, 100, areaEnd - areaStart, 28);
		}

		//Orthogonale Markierungslinien an den Fensterkanten zeichnen
		if (markingLineStart != -1)
		{
			bufferGraphics.DrawLine(linePen, markingLineStart, 0, markingLineStart, 128);
		}
		if (markingLineEnd != -1)
		{
			bufferGraphics.DrawLine(linePen, markingLineEnd, 0, markingLineEnd, 128);
		}

		//FlushMODE - alle Zeichenbefehle an den Puffer senden
		myBuffer.Render();

		//noch ein Flush an den GraphicsContext dieses Controls
		myBuffer.Render(panelGraphics);

		//Buffer und Graphics-Objekt freigeben
		myBuffer.Dispose();
		panelGraphics.Dispose();
	}



	/// <summary>
	/// Nichtzeichnen des Hintergrunds um Bitmapartefakte zu vermeiden
	/// </summary>
	/// <param name="e">***</param>
	protected override void OnPaintBackground(PaintEventArgs e)
	{
	}



	/// <summary>
	///  Property
	/// </summary>
	public int HoveredGradientBorderIndex
	{
		set { this.hoveredGradientBorderIndex = value; }
	}
	/// <summary>
	///  Property
	/// </summary>
	public int SelectedGradientBorderIndex
	{
		set { this.selectedGradientBorderIndex = value; }
	}
	/// <summary>
	///  Property
	/// </summary>
	public Device Device
	{
		get { return this.device; }
		set { this.device = value; }
	}
	/// <summary>
	///  Property
	/// </summary>
	public Texture TransferTexture
	{
		get { return this.transferTexture; }
		set { this.transferTexture = value; }
	}
	/// <summary>
	///  fungiert als Zählervariable
	/// </summary>
	public int GradientBorderCount
	{
		get { return this.gradientBorderCount; }
		set { this.gradientBorderCount = value; }
	}
}
}
