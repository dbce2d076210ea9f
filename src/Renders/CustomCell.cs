using Xamarin.Forms;

namespace IxvoVel.Renders
{
    /// <summary>
    /// The cell of the app's lists. It is a plain ViewCell here; a platform renderer may draw it
    /// without the row selection highlight.
    /// </summary>
    public class CustomCell : ViewCell
    {
    }
}
