/*
 * Progress dialog that runs an Extractor on the given file once it is loaded, showing each
 * progress message on a label and bar. Progress updates are applied through InvokeAction.
 * Completion is pushed onto the event loop as an action, which sets the result and closes the
 * dialog. The result is OK, CANCELED or ERROR, and ErrorMessage is filled only for ERROR.
 */
using System;
using GuiLib;
using static GuiLib.EventLoop;
using Intermec.Printer;

namespace SimplePackingPrinter
{
	public class DownloadFromUsbDialog : Dialog
	{
		public const int OK = 0;
		public const int CANCELED = 1;
		public const int ERROR = 2;
		
		readonly VBoxLayout m_vBoxLayout;
		Extractor m_extractor;
		string m_fileName;
		readonly Label m_labelInfo = new Label ();
		readonly ProgressBar m_progressBar = new ProgressBar ();
		readonly Button m_cancelButton = new Button () {Text = "ОТМЕНА"};
		
		public DownloadFromUsbDialog (string fileName)
		{
			m_fileName = fileName;
			// The bar is 60% of the canvas width and 30 high; for example, a 400 px canvas gives a
			// 240 px bar.
			m_progressBar.Size = new Size ((int)(Application2.Canvas.Width * 0.6), 30);
			m_labelInfo.Text = "Обработка данных...";
			HBoxLayout layout = new HBoxLayout ();
			layout.Controls.Add (m_cancelButton);
			m_vBoxLayout = new VBoxLayout ();
			m_vBoxLayout.Controls.Add (m_labelInfo);
			m_vBoxLayout.Controls.Add(m_progressBar);
			m_vBoxLayout.Controls.Add(layout);
			m_vBoxLayout.Location = new Point(0,0);
			m_vBoxLayout.Size = m_vBoxLayout.PreferredSize();
			Controls.Add (m_vBoxLayout);
			Size = m_vBoxLayout.PreferredSize ();
			m_cancelButton.Click +=OnCancelButtonClick;
		}
		
		public string ErrorMessage { get; private set; }

		public override void OnLoaded ()
		{
			base.OnLoaded ();
			// The extractor is created here rather than in the constructor, so extraction starts
			// only once the dialog is shown.
			m_extractor = new Extractor (m_fileName);
			m_extractor.Progress +=OnExtractorProgress;
			m_extractor.Done +=OnExtractorDone;
			m_extractor.Extract ();
		}
		
		/// <summary>
		/// A failed completion after a cancel keeps CANCELED and leaves ErrorMessage unset. A
		/// successful completion sets OK even if cancel was pressed.
		/// </summary>
		private void HandleExtractorDoneEvent (DoneEventArgs args)
		{
			if (args.IsOk) {
				DialogResult = OK;
			} else if (DialogResult != CANCELED) {
				DialogResult = ERROR;
				ErrorMessage = args.Message;
			}
			Application2.ExitDialog();
		}
			
		void OnExtractorDone (object sender, DoneEventArgs args)
		{
			ActionEventArgs actionArgs = new ActionEventArgs (() => HandleExtractorDoneEvent (args));
			Application2.EventLoop.Push (this, actionArgs, EventType.Action);
		}

		void OnExtractorProgress (object sender, ProgressEventArgs args)
		{
			Application2.InvokeAction(() => {
				m_progressBar.Value = args.Progress;
				m_labelInfo.Text = args.Message;
			});
		}
		
		void OnCancelButtonClick (object sender, EventArgs args)
		{
			// Abort stops the extractor; its Done then closes the dialog, which keeps the cancel as
			// its result.
			m_extractor.Abort ();
			DialogResult = CANCELED;
		}
	}
}
