// Stands in for the Intermec printer SDK (a device): Intermec.Printer.State, what a print job or feed ends in.
namespace Intermec.Printer
{
    public enum State
    {
        /// <summary>A print job went through.</summary>
        Ok = 0,
        /// <summary>A feed went through.</summary>
        Success = 1,
        /// <summary>A print job went through and its label has been taken.</summary>
        LabelTaken = 2,
    }
}
