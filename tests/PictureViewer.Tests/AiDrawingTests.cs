/*
 * Runs the AI drawing card and text-to-image service against the server from
 * OutsideServicesProgram, checking the cached images, the points charged and the log. Points are
 * read from the current account's function items before and after each call, so each test measures
 * its own charge.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ImageMagick;
using PictureViewer.Function.AiDrawing.Common.Caches;
using PictureViewer.Function.AiDrawing.Common.Helpers;
using PictureViewer.Function.AiDrawing.Controls;
using PictureViewer.Function.AiDrawing.HttpService.Services;
using PictureViewer.Function.AiDrawing.Mvvm;
using PictureViewer.Tool.Help;
using Torlavex.AppBase;
using Torlavex.Common;
using Xunit;

namespace PictureViewer.Tests
{
    /// <summary>
    /// The server's address is process-wide (OUTSIDE_SERVICES_URL), so these tests run on their own.
    /// </summary>
    [CollectionDefinition("AiDrawing", DisableParallelization = true)]
    public class AiDrawingCollection
    {
    }

    [Collection("AiDrawing")]
    public class AiDrawingTests
    {
        /// <summary>
        /// Remaining uses of the user's functions, read fresh on every access so before and after
        /// values can be compared.
        /// </summary>
        private static int Points => UserFunctionItemHelp.GetRemainingTimes(AppManager.Current.Account.User.Functions);

        [Fact]
        public async Task LoadedCardDrawsItsImagesIntoTheCacheAndChargesForThem()
        {
            using var server = new OutsideServicesProgram();
            var vm = new AiDrawingViewModel();
            var style = vm.DrawingStyles.First(s => s.Title == "水彩画");
            var scale = vm.DrawingScales.First(s => s.Title == "3:4");
            // The request body asks for 3 images, using the watercolour style title and the 3:4
            // scale picked from the view model's own lists.
            var item = new DrawingResultItemVM(RequestHelper.GenarateQwenTextToImageBody("一只猫", style, scale, 3, false), "一只猫");
            int points = Points;

            await item.LoadedCommand.ExecuteAsync(null);

            Assert.Equal(3, item.ImageCacheResults.Count);
            // Three images cost 30 points, so each image is charged 10 here.
            Assert.Equal(points - 30, Points);
            foreach (var result in item.ImageCacheResults)
            {
                Assert.Equal(ImageCacheService.OriPath, Path.GetDirectoryName(result.OriginalPath));
                using var image = new MagickImage(result.OriginalPath);
                // 1104 / 1472 = 0.75, which matches the 3:4 scale asked for.
                Assert.Equal(1104u, image.Width);
                Assert.Equal(1472u, image.Height);
                // The saved comment joins the prompt with the chosen style's title.
                Assert.Equal("一只猫，绘图风格为水彩画", image.Comment);
            }
        }

        [Fact]
        public async Task AFailedAnswerIsLoggedAndSpendsNoPoints()
        {
            // No answer: the program is pointed at a server that has stopped.
            new OutsideServicesProgram().Dispose();
            // Built with no style and no scale, and asking for a single image.
            var item = new DrawingResultItemVM(RequestHelper.GenarateQwenTextToImageBody("一只猫", null, null, 1, true), "一只猫");
            int points = Points;

            await item.LoadedCommand.ExecuteAsync(null);

            Assert.Empty(item.ImageCacheResults);
            Assert.Equal(points, Points);
            // The failure shows up only as a log line from HandleError; no image is cached and no
            // points are taken.
            Assert.Contains(File.ReadAllLines(TorlavexDev.Logger.LogFile), l => l.Contains("HandleError"));
        }

        [Fact]
        public async Task StoppedRequestThrowsCancellation()
        {
            using var server = new OutsideServicesProgram();
            var body = RequestHelper.GenarateQwenTextToImageBody("一只猫", null, null, 1, true);
            using var cts = new CancellationTokenSource();
            // Cancelled before the call, so the service must give up at once; ThrowsAnyAsync also
            // accepts TaskCanceledException, which derives from OperationCanceledException.
            cts.Cancel();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => TextToImageService.GenerateImageAsync(body, cts.Token));
        }
    }
}
