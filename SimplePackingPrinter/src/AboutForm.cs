/*
 * Builds a read-only about screen with five labels in rows 1 to 5: the software version, the
 * printer serial and configuration numbers, the request code that Crypto derives from those two
 * numbers, and the free space on home.
 */
using System.Reflection;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;

namespace SimplePackingPrinter
{
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Caption = "О СИСТЕМЕ";
        }

        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            builder.AddLabel(1, 1, 1).Text = "Версия ПО: " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            builder.AddLabel(2, 1, 1).Text = "Сер. ном.: " + PrinterInfo.SerialNumber;
            builder.AddLabel(3, 1, 1).Text = "Конфигур.: " + PrinterInfo.ConfigurationNumber;
            var l = builder.AddLabel(4, 1, 1);
            l.Text = Crypto.RequestCode();
            l.FontSize = l.FontSize - 3;
            // The raw value is divided by 1024 twice, so 5242880 shows as 5.00, using the
            // culture's N2 separators.
            builder.AddLabel(5, 1, 1).Text = string.Format("Свободно места: {0:N2} Мбайт", FreeSpaceOnHome.GetFreeSpaceOnHome()/1024d/1024d);
        }
    }
}
