/*
 * Flat list entry for a video. Date and Uri are plain strings, and Thumbnail is an untyped object.
 */
namespace VELLATIA.Models
{
    public class VideoListItem
    {
        public string Name { get; set; }
        public string Date { get; set; }
        public string Uri { get; set; }
        public object Thumbnail { get; set; }
        public bool Uploaded { get; set; }
    }
}
