/*
 * Entry point: it starts the GUI application with the stored scale id, then starts the scale and
 * scanner. It runs MainForm until that form exits, then stops the application.
 */
using System.Threading;
using GuiLib;
using Application2 = GuiLib.Application2;

namespace SimplePackingPrinter
{
	class MainClass
	{
		#region Static members
		
		public static void Main(string[] args)
		{	
			Thread.CurrentThread.Name = "main thread";
			Application2.ScaleId = Settings.Instance.ScaleId;
			Application2.Start();
			Application2.RestartScale();
			Application2.RestartScanner();
			MainForm form = new MainForm();
			Application2.ExecForm (form);
			Application2.Stop();
		}
		#endregion
	}
}
