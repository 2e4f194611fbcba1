/*
 * Reports events through AnalysisReportHelper and reads them back from the record file, which
 * holds one JSON object per line with EventName and Params.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PictureViewer.Analysis;
using Torlavex.AppBase;
using Xunit;

namespace PictureViewer.Tests
{
    public class AnalysisTests
    {
        private static JObject LastEvent(string name)
        {
            return File.ReadAllLines(AppManager.Current.Analysis.RecordFile)
                .Select(JObject.Parse)
                .Last(e => (string)e["EventName"] == name);
        }

        [Fact]
        public void OpenFileIsRecordedWithFormatAndResult()
        {
            AnalysisReportHelper.Report_OpenFile("png", true);

            var e = LastEvent("SelectOpenFile");
            Assert.Equal("png", (string)e["Params"]["ImageFormat"]);
            Assert.True((bool)e["Params"]["IsSuccess"]);
        }

        [Fact]
        public void SimpleEventIsRecordedWithNameOnly()
        {
            AnalysisReportHelper.Report_SimpleImageEditClick();

            var e = LastEvent("SimpleImageEditClick");
            Assert.False(e["Params"].HasValues);
        }
    }
}
