namespace BusinessSolutions.Intermec.Gui
{
    /// <summary>
    /// What owns a part of the display: forms, and the lists and dialogs shown over them.
    /// </summary>
    public interface ICanvasProvider
    {
        void Update();
    }
}
