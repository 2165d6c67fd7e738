/*
 * Receives scanner results; each scan arrives as ScannerEventArgs in OnScannered.
 */
namespace GuiLib
{
    public interface IScannerListener
    {
        void OnScannered( ScannerEventArgs args );
    }
}
