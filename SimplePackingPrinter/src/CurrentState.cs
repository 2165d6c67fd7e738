namespace SimplePackingPrinter
{
    /// <summary>
    /// Where batch printing is: not started, printing, paused by the operator, or stopped by an error.
    /// </summary>
    internal enum CurrentState
    {
        Ready,
        Printing,
        Paused,
        Stopped
    }
}
