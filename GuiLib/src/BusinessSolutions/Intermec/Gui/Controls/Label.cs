namespace BusinessSolutions.Intermec.Gui.Controls
{
    /// <summary>
    /// GuiLib's label, with its text colour set as a Color.
    /// </summary>
    public class Label : GuiLib.Label
    {
        public Color Color
        {
            set { TextColor = value.Value; }
        }
    }
}
