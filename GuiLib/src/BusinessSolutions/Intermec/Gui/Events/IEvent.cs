namespace BusinessSolutions.Intermec.Gui.Events
{
    /// <summary>
    /// Something a form's event loop delivers to the form's OnEvent.
    /// </summary>
    public interface IEvent
    {
    }
}
