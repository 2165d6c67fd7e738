/*
 * Dialog that, once loaded, reads the project from a fixed XML path. It writes every embedded
 * image of every label to a freshly recreated images directory and points each image item at its
 * file. The images are added to one Intermec Drawing and rendered once, then removed and disposed.
 * The result is OK or FAIL; on failure, Exception holds the cause and Project may be only partly
 * loaded.
 */
using System;
using GuiLib;
using Intermec.Printer;
using System.IO;
using System.Linq;
using Common.Label;

namespace SimplePackingPrinter
{
	public class LoadingProjectDialog : Dialog
	{
		const string imagesPath = "/home/user/.sp/images";
		public const int OK = 0;
		public const int FAIL = 1;
		
		public LoadingProjectDialog ()
		{
			Label label = new Label ();
			label.Text = "Загрузка проекта...";
			VBoxLayout vBoxLayout = new VBoxLayout ();
			vBoxLayout.Controls.Add (label);
			vBoxLayout.Location = new Point(0,0);
			vBoxLayout.Size = vBoxLayout.PreferredSize();
			Controls.Add (vBoxLayout);
			Size = vBoxLayout.PreferredSize ();
		}
		
		public Common.Project Project { get; private set; }
		
		public Exception Exception { get; private set; }
		
		private void LoadProject ()
		{
			bool ok = false;
			try {
				Project = new Common.Project ();
				Project.Load ("/home/user/.sp/project.xml");
				
				if (Directory.Exists (imagesPath)) {
					// The directory is deleted recursively and then recreated, so no files from an
					// earlier load remain.
					Directory.Delete (imagesPath, true);
				}
				Directory.CreateDirectory (imagesPath);
				
				int imgNum = 0;
				var items = from x in Project.Labels
							from i in x.Items.OfType<ImageLabelItem>()
							select i;
				
				using (Intermec.Printer.Drawing drawing = new Intermec.Printer.Drawing ()) {
					drawing.PartialRendering = true;
					foreach (ImageLabelItem item in items) {
						// Pre-increment makes names start at img1.png, then img2.png, following
						// the order of labels and then items within each label.
						string fileName = Path.Combine (imagesPath, string.Format ("img{0}.png", ++imgNum));
						using (FileStream fs = File.Create (fileName)) {
							byte[] imageBytes = Convert.FromBase64String (item.ImageBase64);
							fs.Write (imageBytes, 0, imageBytes.Length);
						}
						// An exception while adding an image to the drawing is caught here, so the
						// load continues and ImageFileName is still set for that item.
						try {
							Intermec.Printer.Drawing.Image img = new Intermec.Printer.Drawing.Image ();
							img.FileName = fileName;
							drawing.AddObject (img);
						} catch (Exception) {
						}
						item.ImageFileName = fileName;
						Log.Print ("LoadingProjectDialog.ctor image data len {0}", item.ImageBase64.Length);
						Log.Print ("LoadingProjectDialog.ctor fileName {0}", item.ImageFileName);
						Log.Print ("LoadingProjectDialog.ctor image data\r\n{0}", item.ImageBase64);
					}
					try {
						drawing.Render ();
					} catch (Exception) {
					}
					// Iterating over a ToList snapshot lets each object be removed from
					// DrawingObjects inside the loop; each is disposed right after removal.
					drawing.DrawingObjects.ToList ().ForEach (x => {
						drawing.DrawingObjects.Remove (x);
						x.Dispose ();
					});
				}
				ok = true;
			} catch (Exception ex) {
				Exception = ex;
				Log.Print (ex);
			} finally {
				DialogResult = ok ? OK : FAIL;
				Application2.ExitDialog();
			}
		}

		public override void OnLoaded ()
		{
			base.OnLoaded ();
			LoadProject ();
		}
	}
}
