/*
 * Checks the points that the tiling helper returns for photo cells on a page.
 */
using System.Drawing;
using System.Linq;
using PictureViewer.Function.PrintDesign.Helper;
using Xunit;

namespace PictureViewer.Tests
{
    public class PrintTests
    {
        [Fact]
        public void IdPhotosAreTiledInsideTheMargins()
        {
            // Read as a 200 x 150 photo on a 1000 x 500 page with a margin of 50 and a gap of 20,
            // the cells step by 220 across and by 170 down. A fifth column at 930 would end at
            // 1130, past 950.
            var cells = ArrangeHelper.CalculateTiledImageRects(200, 150, 1000, 500, 50, 20);

            Assert.Equal(new[] { 50, 270, 490, 710 }, cells.Where(p => p.Y == 50).Select(p => p.X));
            Assert.Equal(new[] { 50, 220 }, cells.Select(p => p.Y).Distinct());
            Assert.Equal(8, cells.Count);
        }

        [Fact]
        public void APhotoLargerThanThePageGetsNoCell()
        {
            Assert.Empty(ArrangeHelper.CalculateTiledImageRects(2000, 150, 1000, 500, 50, 20));
        }
    }
}
