/*
 * Adds labels, buttons and progress bars between BeginUpdateLayout and EndUpdateLayout.
 */
namespace GuiLib
{
    public interface IContainer
    {
        void BeginUpdateLayout();

        Label AddLabel();

        Button AddButton();

        ProgressBar AddProgress();

        void EndUpdateLayout();
    }
}
