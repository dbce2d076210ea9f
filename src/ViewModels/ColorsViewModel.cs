using IxvoVel.Models;
using System.Collections.Generic;

namespace IxvoVel.ViewModels
{
    /// <summary>
    /// The hair colours a student can give the hero, as hex strings.
    /// </summary>
    public class ColorsViewModel
    {
        public List<ColorInfo> ColorInfoCollection { get; } = new List<ColorInfo>
        {
            new ColorInfo { HexColor = "#000000" },
            new ColorInfo { HexColor = "#4B3621" },
            new ColorInfo { HexColor = "#A0522D" },
            new ColorInfo { HexColor = "#E5C100" },
            new ColorInfo { HexColor = "#B7410E" },
            new ColorInfo { HexColor = "#808080" }
        };
    }
}
