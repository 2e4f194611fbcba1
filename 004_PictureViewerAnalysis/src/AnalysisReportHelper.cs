/*
 * Turns picture viewer user actions into named analytics events and hands each one to
 * AppManager.Current.Analysis. These actions include opening files, flips, rotation, resizing,
 * filters, format conversion, OCR, settings, printing and simple editing. Many methods pass a
 * dictionary to the private SendCustomEvent, which copies it into a new CustomEventParams. The
 * others build a CustomEventData directly with an object initializer. No state is kept between
 * calls: each public method sends exactly one event the moment it is called.
 */
using System;
using System.Collections.Generic;
using Torlavex.AppBase;
using Torlavex.Analysis.Models;

namespace PictureViewer.Analysis
{
    /// <summary>
    /// Has no fields. Every method reads AppManager.Current.Analysis at call time, so that object
    /// must be set up before any report is made.
    /// </summary>
    public static class AnalysisReportHelper
    {
        #region 打开部分相关统计
        /// <summary>
        /// IsSuccess is sent as a bool value, not as text. Report_ConvertRelatedEvents, by
        /// contrast, takes its success value as a string.
        /// </summary>
        public static void Report_OpenFile(string type, bool issuccess)
        {
            SendCustomEvent("SelectOpenFile", new Dictionary<string, object>()
            {
                {"ImageFormat",type},
                {"IsSuccess",issuccess},
            });
        }

        /// <summary>
        /// Uses the same two keys as Report_OpenFile, so only the event name tells the two reports
        /// apart.
        /// </summary>
        public static void Report_OpenImage(string type, bool issuccess)
        {
            SendCustomEvent("OpenImage", new Dictionary<string, object>()
            {
                {"ImageFormat",type},
                {"IsSuccess",issuccess},
            });
        }

        /// <summary>
        /// The path is sent exactly as given, with no trimming or shortening.
        /// </summary>
        public static void Report_OpenImagePath(string imagePath)
        {
            SendCustomEvent("OpenImagePath", new Dictionary<string, object>()
            {
                {"ImagePath",imagePath}
            });
        }

        /// <summary>
        /// The event name is "DropToOpenFile", not the method name, so queries on the analytics
        /// side must use that string.
        /// </summary>
        public static void Report_DragOpenFile(string type)
        {
            SendCustomEvent("DropToOpenFile", new Dictionary<string, object>()
            {
                {"ImageFormat",type}
            });
        }

        /// <summary>
        /// Sent under the event name "AssociationToOpenFile".
        /// </summary>
        public static void Report_CorrelationOpen(string type)
        {
            SendCustomEvent("AssociationToOpenFile", new Dictionary<string, object>()
            {
                {"ImageFormat",type}
            });
        }
        /// <summary>
        /// Reports the format, the file name and the exception message together in one event.
        /// </summary>
        public static void Report_OpenImageFailed(string type, string imageName, string exMessage)
        {
            SendCustomEvent("OpenImageFailed", new Dictionary<string, object>()
            {
                {"ImageFormat",type},
                {"ImageName",imageName},
                {"ExMessage",exMessage},
            });
        }

        /// <summary>
        /// Sends the format and name under "OpenAllImage", without a success flag.
        /// </summary>
        public static void Report_OpenAllImage(string type, string imageName)
        {
            SendCustomEvent("OpenAllImage", new Dictionary<string, object>()
            {
                {"ImageFormat",type},
                {"ImageName",imageName},
            });
        }

        /// <summary>
        /// The mode string becomes the value of a key with the same name as the event.
        /// </summary>
        public static void Report_StartupMode(string mode)
        {
            SendCustomEvent("StartupMode", new Dictionary<string, object>()
            {
                {"StartupMode",mode},
            });
        }

        /// <summary>
        /// The caller's type string is sent under the key "Operation".
        /// </summary>
        public static void Report_AssociationGuideOperation(string type)
        {
            SendCustomEvent("AssociationGuideOperation", new Dictionary<string, object>()
            {
                {"Operation",type},
            });
        }
        #endregion

        #region 基础操作相关统计
        /// <summary>
        /// The direction is sent under the key "FlipDirection".
        /// </summary>
        public static void Report_Flip(string type)
        {
            SendCustomEvent("ImageFlip", new Dictionary<string, object>()
            {
                {"FlipDirection",type},
            });
        }

        /// <summary>
        /// The rotation value is sent under the key "TurnAround".
        /// </summary>
        public static void Report_Rotation(string type)
        {
            SendCustomEvent("ImageRotation", new Dictionary<string, object>()
            {
                {"TurnAround",type},
            });
        }

        /// <summary>
        /// Width and height arrive as strings and are sent as strings, so any number formatting is
        /// up to the caller.
        /// </summary>
        public static void Report_Resize(string ImageWidth, string ImageHeight)
        {
            SendCustomEvent("ResizeImage", new Dictionary<string, object>()
            {
                {"ImageWidth",ImageWidth},
                {"ImageHeight",ImageHeight},
            });
        }

        /// <summary>
        /// The filter name is sent under the key "FilterName".
        /// </summary>
        public static void Report_Filter(string type)
        {
            SendCustomEvent("SelectFilter", new Dictionary<string, object>()
            {
                {"FilterName",type},
            });
        }
        #endregion

        #region 关于相关统计
        /// <summary>
        /// The caller's string becomes the event name itself. Passing null params means
        /// SendCustomEvent still attaches an empty parameter collection.
        /// </summary>
        public static void Report_General(string IncidentName)
        {
            SendCustomEvent(IncidentName, null);
        }
        public static void Report_ClickLogin(string pageType)
        {
            // Built directly instead of through SendCustomEvent, but the result has the same
            // shape: one event name with one PageType entry.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "ClickLogin",
                Params = new CustomEventParams
                {
                    {"PageType", pageType},
                }
            });
        }

        /// <summary>
        /// Because actionType defaults to an empty string, the ActionType key is always present,
        /// and it is empty when the caller leaves it out.
        /// </summary>
        public static void Report_OpenVipPage(string pageType, string actionType = "")
        {
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "VipPage",
                Params = new CustomEventParams
                {
                    {"PageType", pageType},
                    {"ActionType", actionType},
                }
            });
        }

        public static void Report_OpenUserInfo(string pageType)
        {
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "PersonalCenter",
                Params = new CustomEventParams
                {
                    {"PageType", pageType},
                }
            });
        }

        public static void Report_PageLoad(string pageType)
        {
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "PageLoad",
                Params = new CustomEventParams
                {
                    {"PageType", pageType},
                }
            });
        }
        #endregion


        /// <summary>
        /// The target format is sent under the key "Format".
        /// </summary>
        public static void Report_ConversionFormat(string type)
        {
            SendCustomEvent("FormatConversion", new Dictionary<string, object>()
            {
                {"Format",type},
            });
        }

        /// <summary>
        /// The source extension is sent under the key "FileType".
        /// </summary>
        public static void Report_OpenPictureConversion(string extension)
        {
            SendCustomEvent("OpenFormatConversion", new Dictionary<string, object>()
            {
                {"FileType",extension},
            });
        }

        /// <summary>
        /// Shares the event name "Print" with Report_Print but carries an empty parameter
        /// collection. Reports without ImageLayoutStyle and Count therefore come from this method.
        /// </summary>
        public static void Report_Printing()
        {
            SendCustomEvent("Print", null);
        }
        /// <summary>
        /// Carries an empty parameter collection, because SendCustomEvent receives null.
        /// </summary>
        public static void Report_OpenPrint()
        {
            SendCustomEvent("OpenPrintPage", null);
        }
        /// <summary>
        /// Carries an empty parameter collection under the event name "Exit".
        /// </summary>
        public static void Report_Exit()
        {
            SendCustomEvent("Exit", null);

        }

        #region 工具
        /// <summary>
        /// The shared path for dictionary-based reports. It always creates a fresh
        /// CustomEventParams and copies each pair in the order the dictionary enumerates them. For
        /// example, Report_OpenFile("png", true) sends "SelectOpenFile" with ImageFormat=png and
        /// IsSuccess=true.
        /// </summary>
        private static void SendCustomEvent(string eventName, IDictionary<string, object> @params)
        {
            var eventInfo = new CustomEventData();
            eventInfo.EventName = eventName;
            eventInfo.Params = new CustomEventParams();
            // The null check lets events without data, such as "Exit", pass null and still send an
            // empty, non-null parameter collection.
            if (@params != null)
            {
                foreach (var item in @params)
                {
                    eventInfo.Params.Add(item.Key, item.Value);
                }
            }
            // Sent only after all pairs are copied, so the event leaves with its full data.
            AppManager.Current.Analysis.SendEvent(eventInfo);
        }

        /// <summary>
        /// Unlike SendCustomEvent, this never assigns Params, so the event keeps whatever
        /// CustomEventData sets by default.
        /// </summary>
        public static void SendAIImageEvent(string eventName)
        {
            var eventInfo = new CustomEventData();
            eventInfo.EventName = eventName;
            AppManager.Current.Analysis.SendEvent(eventInfo);
        }
        
        public static void Report_Exception(Exception ex)
        {
            // Exceptions go through the separate SendExceptionEvent channel and get no event name
            // or custom parameters here.
            AppManager.Current.Analysis.SendExceptionEvent(ex);
        }
        #endregion

        //格式转换相关的统计

        public static void Report_ConvertRelatedEvents(string functionType, string actionType = "", string isSuccess = "", string ex = "")
        {
            // All four keys are always sent. Optional arguments that are left out arrive as empty
            // strings rather than being dropped.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "Convert_RelatedEvents",
                Params = new CustomEventParams
                {
                    {"FunctionType", functionType},
                    {"AcitonType", actionType},
                    {"IsSuccess", isSuccess},
                    {"Exception", ex},
                }
            });
        }

        public static void Report_SecMenuConvertTypeClick(string ConvertType)
        {
            // This method and the four below send the same ConvertType key. Only the event name
            // records which menu, bar or popup started the conversion.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "ConvertTypeClick",
                Params = new CustomEventParams
                {
                    {"ConvertType", ConvertType},

                }
            });
        }

        public static void Report_FirstMenuConvertTypeClick(string ConvertType)
        {
            // Marks a conversion started from the first-level menu.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "FirstMenuConvertTypeClick",
                Params = new CustomEventParams
                {
                    {"ConvertType", ConvertType},

                }
            });

        }

        public static void Report_RightMenuConvertTypeClick(string ConvertType)
        {
            // Marks a conversion started from the right-click menu.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "RightMenuConvertTypeClick",
                Params = new CustomEventParams
                {
                    {"ConvertType", ConvertType},

                }
            });

        }

        public static void Report_TitleBarConvertTypeClick(string ConvertType)
        {
            // Marks a conversion started from the title bar.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "TitleBarConvertTypeClick",
                Params = new CustomEventParams
                {
                    {"ConvertType", ConvertType},

                }
            });
        }

        public static void Report_PopupConvertTypeClick(string ConvertType)
        {
            // Marks a conversion started from a popup.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "PopupConvertTypeClick",
                Params = new CustomEventParams
                {
                    {"ConvertType", ConvertType},
                }
            });
        }

        /// <summary>
        /// 右键菜单统计
        /// </summary>
        /// <param name="location">轮盘菜单还是右键菜单</param>
        /// <param name="type">菜单点击类型</param>
        public static void ReportContextMenuClick(string location, string type)
        {
            // These keys are lowercase, unlike the capitalised keys elsewhere in this class.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "ContextMenuClick",
                Params = new CustomEventParams
                {
                    {"location", location},
                    {"type", type},
                }
            });
        }

        //Edit版本统计
        #region
        public static void Report_EditSecMenuClick(string type)
        {
            // The edit type is sent under the key "EditType".
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "EditSecMenuClick",
                Params = new CustomEventParams
                {
                    {"EditType", type},
                }
            });
        }
        #endregion

        #region
        /// <summary>
        /// OCR相关统计
        /// </summary>
        /// <param name="type"></param>
        public static void Report_OpenOcrWindow(string type)
        {
            // The entry type is sent under the key "OcrEnterType".
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "OpenOcrWindow",
                Params = new CustomEventParams
                {
                    {"OcrEnterType", type},
                }
            });
        }

        public static void Report_OcrOpenImage(string type)
        {
            // Goes through SendCustomEvent and reuses the ImageFormat key, which the open-file
            // reports also use.
            SendCustomEvent("OcrOpenImage", new Dictionary<string, object>()
            {
                {"ImageFormat",type},
            });
        }

        
        public static void Report_StartOcrClick()
        {
            // Params is set to null explicitly. SendCustomEvent would send an empty collection
            // instead.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "StartOcrClick",
                Params = null
            });
        }

        public static void Report_OcrCopy()
        {
            // Sends no parameters, with Params set explicitly to null.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "OcrCopy",
                Params = null
            });
        }
        public static void Report_OcrExportClick()
        {
            // Sends no parameters, with Params set explicitly to null.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "OcrExportClick",
                Params = null
            });
        }

        public static void Report_TextTabControlnClick(string type)
        {
            // The tab type is sent under the key "TextType".
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "TextTabControlnClick",
                Params = new CustomEventParams
                {
                    {"TextType", type},
                }
            });
        }

        #endregion

        #region

        /// <summary>
        /// 设置相关统计
        /// </summary>
        /// <param name="type">切换全集按钮还是图标广告按钮</param>
        public static void Report_SetupResetClick(string type)
        {
            // The reset type is sent under the key "ResetType".
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "SetupResetClick",
                Params = new CustomEventParams
                {
                    {"ResetType", type},
                }
            });
        }

        public static void Report_SetupApplyClick(bool rotateModeValue, bool scrollWheelModeValue, List<string> checkedExtensions)
        {
            // The two modes are sent as bool values, and the extension list instance itself is
            // placed in the parameters rather than joined into text here.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "SetupApplyClick",
                Params = new CustomEventParams
                {
                    {"RotateMode", rotateModeValue},
                    {"ScrollWheelMode", scrollWheelModeValue},
                    {"CheckedExtensions", checkedExtensions},
                }
            });
        }

        public static void Report_SetupCancelClick()
        {
            // No Params is assigned, so the event keeps the CustomEventData default.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "SetupCancelClick",
            });
        }
        #endregion

        #region

        /// <summary>
        /// 打印统计
        /// </summary>
        /// <param name="ImageLayoutStyle">图片铺放方式</param>
        /// <param name="count">打印图片张数</param>
        public static void Report_Print(string ImageLayoutStyle, int count)
        {
            // Count is sent as an int. The event name "Print" is shared with Report_Printing,
            // which sends no parameters.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "Print",
                Params = new CustomEventParams
                {
                    {"ImageLayoutStyle", ImageLayoutStyle},
                    {"Count", count},
                }
            });
        }
        #endregion

        #region

        public static void Report_SimpleImageEditClick()
        {
            // This method and the two below assign no Params, so each sends only its event name.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "SimpleImageEditClick",
            });
        }
        public static void Report_SimpleImageEditSaveAsClick()
        {
            // Records a save-as from the simple editor under the event name
            // "SimpleImageEditSaveAs".
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "SimpleImageEditSaveAs",
            });
        }
        public static void Report_SimpleImageEditCopyClick()
        {
            // Records a copy from the simple editor under the event name "SimpleImageEditCopy".
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = "SimpleImageEditCopy",
            });
        }
        #endregion
        }
}
