/*
 * Drives the AI drawing panel. It holds the style and aspect-ratio choices, the prompt text, the
 * image count and one result item for each generation request. Generating checks that the user's
 * points cover the new request plus every item still running, at 10 points per image. If they
 * don't, it opens the purchase page; otherwise it builds a request body from the current
 * selections, adds a DrawingResultItemVM and clears the prompt. Result items report back through
 * WeakReferenceMessenger: a delete message removes the item, and a regenerate message repeats the
 * points check and tells the item to run again.
 */
using PictureViewer.Function.AiDrawing.Common.Helpers;
using PictureViewer.Function.AiDrawing.Common.Messages;
using PictureViewer.Function.AiDrawing.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PictureViewer.Function.AiDrawing.Common.Caches;
using System.Diagnostics;
using System.IO;
using PictureViewer.Helper;
using PictureViewer.Enums;
using System.Windows;
using static Torlavex.Common.TorlavexDev;
using CommunityToolkit.Mvvm.Messaging;
using PictureViewer.Function.AiDrawing.Mvvm.Models;

namespace PictureViewer.Function.AiDrawing.Mvvm
{
    public partial class AiDrawingViewModel : ObservableObject
    {
        /// <summary>
        /// 绘图风格列表
        /// </summary>
        public ObservableCollection<DrawingStyle> DrawingStyles { get; set; } = new();

        /// <summary>
        /// 图片比例列表
        /// </summary>
        public ObservableCollection<DrawingScale> DrawingScales { get; set; } = new();

        /// <summary>
        /// 当前选中的绘图风格
        /// </summary>
        [ObservableProperty]
        DrawingStyle _selectedDrawingStyle;

        /// <summary>
        /// 当前选中的图片比例
        /// </summary>
        [ObservableProperty]
        DrawingScale _selectedDrawingScale;

        /// <summary>
        /// 是否展开更多风格
        /// </summary>
        [ObservableProperty]
        bool _isOpenMoreStyles;

        /// <summary>
        /// 图像数量
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NeedPoints))]
        int _imageCount = 1;

        /// <summary>
        /// 是否使用提示词优化
        /// </summary>
        [ObservableProperty]
        bool _isPromptExtend = true;

        /// <summary>
        /// 输入文本
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(GenareateImageCommand))]
        string _inputText;

        /// <summary>
        /// 绘图结果项集合
        /// </summary>
        public ObservableCollection<DrawingResultItemVM> DrawingResultItemVMs { get; set; } = new();

        /// <summary>
        /// 前8个绘图风格
        /// </summary>
        public IEnumerable<DrawingStyle> TopStyles => DrawingStyles.Take(8);

        /// <summary>
        /// 剩余的绘图风格
        /// </summary>
        public IEnumerable<DrawingStyle> MoreStyles => DrawingStyles.Skip(8);


        /// <summary>
        /// Both message handlers are registered with this instance as the weak recipient, so they
        /// stay active only while the view model is alive.
        /// </summary>
        public AiDrawingViewModel()
        {
            // 注册删除消息
            WeakReferenceMessenger.Default.Register<DeleteDrawingResultItemMessage>(this, (r, m) =>
            {
                // Removes the item by reference, then forces a full collection so that memory held
                // by the removed item can be reclaimed at once if nothing else references it.
                DrawingResultItemVMs.Remove(m.Value);
                GC.Collect();
            });

            //注册重新生成消息
            WeakReferenceMessenger.Default.Register<ReGenarateDrawingResultItemMessage>(this,async (r, m) =>
            {
                var param = m.Value;
                if (param is null) return;

                // Cost already committed is the N of every running item times 10, with items that
                // have no body adding 0. For example, running items with N 2 and N 1 give 30.
                var usedPoints = DrawingResultItemVMs.Where(w => w.IsRunning).Sum(s => s.QwenTextToImageBody?.Parameters.N ?? 0) * 10;
                // The new cost uses the panel's current ImageCount, not the regenerated item's own
                // N.
                var currPoints = (ImageCount) * 10;

                // When the balance cannot cover new plus running cost, this reports with argument
                // 2, the same value the generate command uses, and opens the points purchase page
                // instead.
                if (!await VipPointsHelper.Instance.IsPointsEnough(currPoints + usedPoints))
                {
                    AiDrawingReportHelper.Report_AiDrawingBuyPointsOpened(2);
                    PayHelper.OpenVIP(PurchaseSetMenu.Points, "AI绘图积分不足弹出充值", Application.Current.MainWindow);
                    return;
                }

                // The item regenerates itself; the collection is left unchanged here.
                await param.GenareteImage();               
            });

            //初始化
            InitConfigData();
        }

        /// <summary>
        /// Order matters here: TopStyles takes the first 8 entries and MoreStyles the rest. Because
        /// 更多 is added eighth (index 7), it becomes the last tile of the top row, and every style
        /// after it shows only in the expanded section.
        /// </summary>
        private void InitConfigData()
        {
        #region 绘图风格
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "默认",
                Description = "",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_None.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "水彩画",
                Description = "绘图风格为水彩画",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_水彩画.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "超现实主义",
                Description = "绘图风格为超现实主义",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_超现实主义.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "洛丽塔风格",
                Description = "绘图风格为洛丽塔风格",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_洛丽塔风格.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "像素风格",
                Description = "绘图风格为像素风格",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_像素风格.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "写实风格",
                Description = "绘图风格为写实风格",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_写实风格.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "赛博朋克",
                Description = "绘图风格为赛博朋克",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_赛博朋克.png",
            });
            // This entry sets no ImageUrl, so it keeps the default DrawingStyle image. Selecting
            // it sets IsOpenMoreStyles to true.
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "更多",
                Description = "",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "油画",
                Description = "绘图风格为油画",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_油画.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "LowPoly",
                Description = "绘图风格为LowPoly",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_LowPoly.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "巴洛克风格",
                Description = "绘图风格为巴洛克风格",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_巴洛克风格.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "蒸汽波艺术",
                Description = "绘图风格为蒸汽波艺术",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_蒸汽波艺术.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "浮世绘",
                Description = "绘图风格为浮世绘",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_浮世绘.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "概念艺术",
                Description = "绘图风格为概念艺术",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_概念艺术.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "未来主义",
                Description = "绘图风格为未来主义",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_未来主义.png",
            });
            DrawingStyles.Add(new DrawingStyle()
            {
                Title = "卡通画",
                Description = "绘图风格为卡通画",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/Styles/style_卡通画.png",
            });

            // The default selection is the first entry, 默认, whose Description is empty.
            SelectedDrawingStyle = DrawingStyles.FirstOrDefault();
        #endregion



        #region 绘图比例
            // Description holds the pixel size that goes with each ratio label.
            DrawingScales.Add(new DrawingScale()
            {
                Title = "1:1",
                Description ="1280*1280",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/方图.png", 
            });
            DrawingScales.Add(new DrawingScale()
            {
                Title = "3:4",
                Description = "1104*1472",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/竖图.png",
            });

            DrawingScales.Add(new DrawingScale()
            {
                Title = "4:3",
                Description = "1472*1104",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/横图.png",
            });
            DrawingScales.Add(new DrawingScale()
            {
                Title = "9:16",
                Description = "960*1696",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/竖图.png",
            });

            DrawingScales.Add(new DrawingScale()
            {
                Title = "16:9",
                Description = "1696*960",
                ImageUrl = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/横图.png",
            });


            // Skip(2) picks the third entry, 4:3 at 1472*1104, as the default ratio.
            SelectedDrawingScale = DrawingScales.Skip(2).FirstOrDefault();
        #endregion
    }
        /// <summary>
        /// 绑定选中的绘图风格变化，根据风格选择展示或隐藏更多风格
        /// </summary>
        /// <param name="value"></param>
        partial void OnSelectedDrawingStyleChanged(DrawingStyle? value)
    {
        // Any other value, including null, sets the flag back to false, so picking a style from
        // the expanded list also collapses it.
        IsOpenMoreStyles = value?.Title == "更多";
    }

    /// <summary>
    /// 绘图数量需要的点数
    /// </summary>
    public string NeedPoints => $"AI一键生成（本次需{10 * ImageCount}点数）";

    /// <summary>
    /// An empty or whitespace-only prompt disables the generate command. Each change to InputText
    /// re-evaluates this through the NotifyCanExecuteChangedFor attribute.
    /// </summary>
    private bool CanGenerate => !string.IsNullOrWhiteSpace(InputText);


    /// <summary>
    /// The command generated from this method must keep the name that the nameof reference on
    /// InputText points to.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanGenerate))]
    private async Task GenareateImage()
    {
        // 检查积分
        //计算正在执行的任务点数
        var usedPoints = (DrawingResultItemVMs.Where(w => w.IsRunning).Sum(s => s.QwenTextToImageBody?.Parameters.N) ?? 0) * 10 ;
        // Running items' N values are summed and multiplied by 10, and this request adds
        // ImageCount × 10. For example, ImageCount 4 with one running item of N 2 needs 40 + 20 =
        // 60 points.
        var currPoints = ImageCount * 10;
        if (!await VipPointsHelper.Instance.IsPointsEnough(currPoints + usedPoints))
        {
            AiDrawingReportHelper.Report_AiDrawingBuyPointsOpened(2);
            PayHelper.OpenVIP(PurchaseSetMenu.Points, "AI绘图积分不足弹出充值", Application.Current.MainWindow);
            return;
        }

        // The body is built from the current prompt, style, scale, count and prompt-extension flag
        // before the prompt is cleared below.
        var body = RequestHelper.GenarateQwenTextToImageBody(InputText, SelectedDrawingStyle, SelectedDrawingScale, ImageCount,IsPromptExtend);
        // Nothing is awaited after this point; the new item receives the body and the prompt text
        // it was made from.
        DrawingResultItemVMs.Add(new DrawingResultItemVM(body, InputText));

        AiDrawingReportHelper.Report_AiDrawingImageGenerated(
            ImageCount, 
            InputText, 
            SelectedDrawingStyle, 
            SelectedDrawingScale, 
            IsPromptExtend);

        // Clearing the prompt also disables the command until new text is entered.
        InputText = string.Empty;
    }

    [RelayCommand]
    private void ShowMoreStyles(DrawingStyle drawingStyle)
    {
        // Only the 更多 tile opens the extra styles; this command never closes them.
        if (drawingStyle.Title.Equals("更多"))
        {
            IsOpenMoreStyles = true;
        }
    }

    [RelayCommand]
    private void BuyCredit()
    {
        // This reports with argument 1, whereas the shortfall paths report with 2.
        AiDrawingReportHelper.Report_AiDrawingBuyPointsOpened(1);
        PayHelper.OpenVIP(PurchaseSetMenu.Points, "AI绘图点数充值", Application.Current.MainWindow);
    }

    [RelayCommand]
    void OpenCacheFolder()
    {
        // A blank path returns without doing anything, and a missing folder is created first so
        // that Explorer has something to open. Any exception, including one from creating the
        // folder, is logged and not rethrown.
        var folderPath = ImageCacheService.OriPath;
        try
        {
            if (string.IsNullOrWhiteSpace(folderPath)) return;
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // 使用Process.Start直接打开文件夹
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = folderPath,
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            Logger.Error($"打开文件夹失败: {ex}", nameof(OpenCacheFolder));
        }
    }


    /// <summary>
    /// Runs when the view loads and initializes the same VipPointsHelper instance that the points
    /// checks in this class query.
    /// </summary>
    [RelayCommand]
    private async Task OnViewLoaded()
    {
        // 初始化积分信息
        await VipPointsHelper.Instance.InitializeAsync();
    }
}
}
