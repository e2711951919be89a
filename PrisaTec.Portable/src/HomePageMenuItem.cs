using System;

namespace PrisaTec.Portable
{
    /// <summary>
    /// Describes one menu entry: its id, title, icon and the page type it opens.
    /// </summary>
    public class HomePageMenuItem
    {
        public HomePageMenuItem()
        {
            // Unless changed, every entry opens HomePageDetail.
            TargetType = typeof(HomePageDetail);
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public Type TargetType { get; set; }

        public string ImageSource { get; set; }
    }
}
