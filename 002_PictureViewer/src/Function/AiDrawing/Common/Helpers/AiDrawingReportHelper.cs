/*
 * Sends the AI drawing analytics events through the app's analysis service; each method builds one
 * CustomEventData with a fixed event name and, where given, its parameters, and sends it at once.
 */
using PictureViewer.Function.AiDrawing.Mvvm.Models;
using Torlavex.Analysis.Models;
using Torlavex.AppBase;

namespace PictureViewer.Function.AiDrawing.Common.Helpers
{
    /// <summary>
    /// AI绘图的统计上报
    /// </summary>
    public static class AiDrawingReportHelper
    {
        /// <summary>
        /// 打开AI绘图窗口
        /// </summary>
        public static void Report_AiDrawingWindowOpened()
        {
            // Carries no parameters, only the event name.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "AiDrawingWindowOpened",
            });
        }

        /// <summary>
        /// 打开点数充值，1：用户点击购买，2：点数不足自动弹出
        /// </summary>
        public static void Report_AiDrawingBuyPointsOpened(int source)
        {
            // The source number is sent as given; nothing checks that it is 1 or 2.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "AiDrawingBuyPointsOpened",
                Params = new CustomEventParams
                {
                    {"Source", source},
                }
            });
        }

        /// <summary>
        /// 提交一次生图
        /// </summary>
        public static void Report_AiDrawingImageGenerated(int imageCount, string inputText, DrawingStyle drawingStyle, DrawingScale drawingScale, bool isPromptExtend)
        {
            // Style and Scale go out as their titles, or as null when no style or scale is set;
            // the input text is sent in full.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "AiDrawingImageGenerated",
                Params = new CustomEventParams
                {
                    {"ImageCount", imageCount},
                    {"InputText", inputText},
                    {"Style", drawingStyle?.Title},
                    {"Scale", drawingScale?.Title},
                    {"IsPromptExtend", isPromptExtend},
                }
            });
        }
    }
}
