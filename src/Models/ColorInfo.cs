namespace IxvoVel.Models
{
    /// <summary>
    /// One hair colour of the hero, e.g. "#A0522D".
    /// </summary>
    public class ColorInfo
    {
        public string HexColor { get; set; }
    }
}
