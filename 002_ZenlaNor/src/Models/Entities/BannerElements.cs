/*
 * Describes a banner as an ordered list of text runs, each with bold, italic and link flags.
 * Elements starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class BannerElements
    {
        public long BannerPID { get; set; }
        public List<BannerElement> Elements { get; set; } = new List<BannerElement>();
    }

    public class BannerElement
    {
        public string Text { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsLink { get; set; }
        public string Href { get; set; }
        
    }

}
