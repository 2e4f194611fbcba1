// Stand-in for the maker's framework entry point (Torlavex.AppBase.AppManager): holds the local
// services of the running app. Data lives under %AppData%\<AppName>.
using System;
using System.IO;

namespace Torlavex.AppBase
{
    public class AppManager
    {
        public static AppManager Current { get; } = new AppManager();

        private AppManager()
        {
            DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PictureViewer");
            Analysis = new AnalysisManager(DataDir);
        }

        public string DataDir { get; }

        public AnalysisManager Analysis { get; }
    }
}
