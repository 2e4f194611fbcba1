/*
 * Holds one AI drawing result. It keeps the request body and prompt text, calls the text-to-image
 * service, charges points, then downloads each returned image URL into the local cache and exposes
 * the cached files for binding. Regenerating and deleting are not done here: the item sends itself
 * through the weak-reference messenger, and whoever receives the message acts on it. The Loaded
 * command starts the first generation. Stop cancels the token source that GenareteImage creates
 * for each run and disposes in its finally block.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Controls;
using Newtonsoft.Json;
using Torlavex.Common;
using PictureViewer.Function.AiDrawing.Common;
using PictureViewer.Function.AiDrawing.Common.Caches;
using PictureViewer.Function.AiDrawing.Common.Helpers;
using PictureViewer.Function.AiDrawing.Common.Messages;
using PictureViewer.Function.AiDrawing.HttpService.Model;
using PictureViewer.Function.AiDrawing.HttpService.Services;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PictureViewer.Function.AiDrawing.Controls
{
    /// <summary>
    /// 绘图工具箱绘图结果项
    /// </summary>
    public partial class DrawingResultItemVM : ObservableObject
    {
        /// <summary>
        /// 用于取消请求
        /// </summary>
        private CancellationTokenSource cts;

        #region 可提供外部绑定值的属性


        /// <summary>
        /// 本地生图结果
        /// </summary>
        public ObservableCollection<ImageCacheResult> ImageCacheResults { get; } = new();


        /// <summary>
        /// Set true just before the service call and reset in finally. It blocks GenareteImage from
        /// running twice at once and is the only condition Stop checks.
        /// </summary>
        [ObservableProperty]
        private bool isRunning;

        /// <summary>
        /// 输入文本
        /// </summary>
        [ObservableProperty]
        private string inputText;

        /// <summary>
        /// Qwen文本到图像请求体
        /// </summary>
        [ObservableProperty]
        private QwenTextToImageBody qwenTextToImageBody;

        /// <summary>
        /// Qwen文本到图像响应体
        /// </summary>
        [ObservableProperty]
        private QwenTextToImageOutput qwenTextToImageOutput;

        #endregion

        #region 构造函数

        public DrawingResultItemVM()
        {

        }

        public DrawingResultItemVM(QwenTextToImageBody body, string inputText)
        {
            // Assigns the backing field directly, so no property-changed notification is raised
            // for the body during construction.
            qwenTextToImageBody = body;
            InputText = inputText;
        }

        #endregion

        #region Command

        #region 重新生图

        [RelayCommand]
        private void Genarate()
        {
            // Nothing here calls GenareteImage; regeneration is left to the recipient registered
            // for this message type.
            WeakReferenceMessenger.Default.Send(new ReGenarateDrawingResultItemMessage(this));
        }

        /// <summary>
        /// Returns without doing anything when there is no request body or a run is already active.
        /// </summary>
        public async Task GenareteImage()
        {
            if (QwenTextToImageBody == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            //取消上一次绘图
            cts?.Cancel();
            // Each run gets its own token source, so only the current run can be cancelled by
            // Stop.
            cts?.Dispose();
            cts = new CancellationTokenSource();

            // Cleared before the call, so a failed or cancelled run leaves the list empty rather
            // than showing stale images.
            ImageCacheResults.Clear();

            try
            {
                IsRunning = true;

                // 调用文生图服务
                QwenTextToImageOutput = await TextToImageService.GenerateImageAsync(QwenTextToImageBody, cts.Token);

                // When no choices come back, no points are charged and no images are added;
                // finally still resets the state.
                if (QwenTextToImageOutput?.Output?.Choices == null || !QwenTextToImageOutput.Output.Choices.Any())
                {
                    return;
                }

                //1280P 每一张需要10点
                int item = 10 * QwenTextToImageBody.Parameters.N;
                // Points are charged once the service returns and before any download, at 10 per
                // requested image. For example, N = 4 costs 40, however many choices actually came
                // back and whether or not the downloads later succeed.
                await VipPointsHelper.Instance.CostPointsAsync(item);

                // 并发处理所有图像URL
                var imageUrls = QwenTextToImageOutput.Output.Choices
                    .Select(c => c.Message?.Content?.FirstOrDefault())
                    .Where(cnt => !string.IsNullOrEmpty(cnt?.ImageUrl))
                    .Select(async cnt =>
                    {
                        try
                        {
                            // Each image is cached under a fresh GUID. Any failure, including
                            // cancellation, is logged and turned into null, so one bad URL does
                            // not fault Task.WhenAll.
                            return await ImageCacheService.ProcessImageAsync(cnt.ImageUrl, Guid.NewGuid().ToString(), cts.Token);
                        }
                        catch (Exception ex)
                        {
                            TorlavexDev.Logger.Error(ex, nameof(GenareteImage));
                            return null;
                        }
                    });

                // All downloads run concurrently. Results keep the choice order, and the nulls are
                // filtered out below, so only successful images are added, in that order.
                var results = await Task.WhenAll(imageUrls);

                foreach (var cacheResult in results.Where(i => i != null))
                {
                    ImageCacheResults.Add(cacheResult);
                }
            }
            catch (OperationCanceledException ex)
            {
                // A Stop issued during the service call ends up here. Cancellation during the
                // downloads is caught per image instead.
                TorlavexDev.Logger.Error(ex, nameof(GenareteImage));
            }
            catch (Exception ex)
            {
                TorlavexDev.Logger.Error(ex, nameof(GenareteImage));
            }
            finally
            {
                IsRunning = false;
                // Disposing and nulling the source here means a later Stop has nothing to cancel,
                // and the next run starts clean.
                cts?.Dispose();
                cts = null;
            }
        }

        #endregion 重新生图

        #region 停止绘图

        [RelayCommand]
        private void Stop()
        {
            // Cancels only while a run is active; outside a run, cts is null anyway.
            if (IsRunning)
            {
                cts?.Cancel();
            }
        }
        #endregion 停止绘图

        #region 加载完毕
        /// <summary>
        /// 加载完毕
        /// </summary>
        [RelayCommand]
        private async Task Loaded()
        {
            // While a run is active, a repeated Loaded does nothing because of the IsRunning
            // guard. After a run finishes, it generates again and charges points again.
            await GenareteImage();
        }
        #endregion

        #region 删除自己
        [RelayCommand]
        private void DeleteSelf()
        {
            // Removal from any list is left to the recipient of this message.
            WeakReferenceMessenger.Default.Send(new DeleteDrawingResultItemMessage(this));
        }
        #endregion

        #region 下载图片
        [RelayCommand]
        private void DownloadImage(ImageCacheResult result)
        {
            // Returns silently when there is no result or no cached path.
            if (result == null || string.IsNullOrEmpty(result.OriginalPath))
            {
                return;
            }

            if (!File.Exists(result.OriginalPath))
            {
                return;
            }

            // The chosen filter does not convert the image; the cached file is copied byte for
            // byte under whatever name the user picks.
            var save = new Microsoft.Win32.SaveFileDialog
            {
                Title = "保存图片",
                Filter = "PNG图片|*.png|JPG图片|*.jpg|所有文件|*.*",
                FileName = $"AI_Drawing_{DateTime.Now:yyyyMMdd_HHmmss}_{result.ImageId.Substring(0, 8)}"
            };

            if (save.ShowDialog() == true)
            {
                try
                {
                    // Overwrites an existing target. Copy errors are only logged, and the user
                    // sees nothing.
                    File.Copy(result.OriginalPath, save.FileName, true);
                }
                catch (Exception ex)
                {
                    TorlavexDev.Logger.Error(ex, nameof(DownloadImage));
                }
            }
        }
        #endregion

        #region 预览图片
        [RelayCommand]
        private void PreviewImage(ImageCacheResult result)
        {
            if (result == null || !File.Exists(result.OriginalPath))
            {
                return;
            }

            // The cached path is turned into a file URI for the viewer.
            var imageSource = new Uri(result.OriginalPath);

            var window = new ImageBrowser(imageSource);
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // The preview is placed over the main window's current position and rendered size.
                // Maximized state is copied separately.
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = mainWindow.Left;
                window.Top = mainWindow.Top;
                window.Width = mainWindow.ActualWidth;
                window.Height = mainWindow.ActualHeight;

                if (mainWindow.WindowState == WindowState.Maximized)
                {
                    window.WindowState = WindowState.Maximized;
                }
            }

            // 支持ESC关闭
            window.PreviewKeyDown += (s, e) =>
            {
                // Escape closes only this preview window.
                if (e.Key == Key.Escape)
                {
                    window.Close();
                }
            };


            // Show rather than ShowDialog, so the main window stays usable while the preview is
            // open.
            window.Show();
        }
        #endregion


        #endregion Command
    }
}
