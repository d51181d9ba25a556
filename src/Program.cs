using System;
using System.Windows.Forms;

namespace Volumerenderer
{
	static class Program
	{
		/// <summary>
		/// Opens the main window; a renderer that cannot start is shown as an error.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Volumes volumes;
			try
			{ volumes = new Volumes(); }
			catch (Exception e)
			{
				Volumes.ShowErrorMsg(e.Message);
				return;
			}
			Application.Run(volumes);
		}
	}
}
