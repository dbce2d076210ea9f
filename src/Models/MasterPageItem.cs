using System;

namespace IxvoVel.Models
{
    /// <summary>
    /// One entry of the side menu: its caption, icon and the page type it opens.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
