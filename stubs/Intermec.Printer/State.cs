// Stands in for the Intermec printer SDK (a device): Intermec.Printer.State, what a print job or feed ends in.
namespace Intermec.Printer
{
    public enum State
    {
        Ok = 0,
        Success = Ok,
        LabelTaken = 1,
    }
}
