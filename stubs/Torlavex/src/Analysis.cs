// Stand-in for the maker's analytics service (Torlavex.Analysis): every event is appended, with its
// name and parameters, to a local file under the app's data folder. Nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Torlavex.Analysis.Models;

namespace Torlavex.Analysis.Models
{
    public class CustomEventParams : Dictionary<string, object>
    {
    }

    public class CustomEventData
    {
        public string EventName { get; set; }
        public CustomEventParams Params { get; set; }
    }
}

namespace Torlavex.AppBase
{
    public class AnalysisManager
    {
        private static readonly object _lock = new object();

        public AnalysisManager(string dataDir)
        {
            RecordFile = Path.Combine(dataDir, "analysis.log");
        }

        /// <summary>One JSON line per event.</summary>
        public string RecordFile { get; }

        public void SendEvent(CustomEventData data)
        {
            Write(new { data.EventName, data.Params });
        }

        public void SendExceptionEvent(Exception ex)
        {
            Write(new { EventName = "Exception", Params = new CustomEventParams { { "Type", ex?.GetType().FullName }, { "Message", ex?.Message } } });
        }

        private void Write(object record)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(RecordFile));
                File.AppendAllText(RecordFile, JsonConvert.SerializeObject(record) + Environment.NewLine);
            }
        }
    }
}
