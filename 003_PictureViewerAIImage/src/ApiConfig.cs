/*
 * Plain data holders: a settable credential pair, and two reply shapes whose lower-case property
 * names match the JSON field names Newtonsoft maps onto them.
 */
namespace PictureViewer.AIImage
{
    public class ApiConfig
    {
        public string AccessKeyId { get; set; }
        public string AccessKeySecret { get; set; }
    }
    public class ImageResponseMessage
    {
        public string image { get; set; }
        public string log_id { get; set; }
    }
    public class ResultResponseMessage
    {
        public string result { get; set; }
        public string log_id { get; set; }
    }
}
