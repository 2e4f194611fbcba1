/*
 * Describes a pixel rectangle whose lower-case properties Newtonsoft writes under those exact
 * names, and holds a URL list read from an imageUrls JSON field.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PictureViewer.AIImage.Model
{
    public class RectangleRegion
    {
        public int left { get; set; } // 区域左上角横坐标。
        public int top { get; set; } // 区域左上角纵坐标。
        public int width { get; set; } // 区域宽度(px)。
        public int height { get; set; } // 区域高度(px)。

        /// <summary>
        /// The casts truncate toward zero: (12.9, 4.2, 30.7, 10.5) becomes left 12, top 4, width
        /// 30, height 10.
        /// </summary>
        public RectangleRegion(double x, double y, double w, double h)
        {
            left = (int)x;
            top = (int)y;
            width = (int)w;
            height = (int)h;
        }
    }
    public class ResultData
    {
        [JsonProperty("imageUrls")]
        public List<string> ImageUrls { get; set; }
    }
}
