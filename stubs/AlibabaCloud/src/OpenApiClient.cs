// Stand-in for AlibabaCloud.OpenApiClient: the client config, and where calls go.
using System;

namespace AlibabaCloud.OpenApiClient.Models
{
    public class Config
    {
        public string AccessKeyId { get; set; }
        public string AccessKeySecret { get; set; }
        public string Endpoint { get; set; }
    }
}

namespace AlibabaCloud.OpenApiClient
{
    internal static class ServiceAddress
    {
        /// <summary>
        /// The environment variable OUTSIDE_SERVICES_URL (e.g. http://127.0.0.1:5080) points every
        /// call at the local outside-services stand-in; without it the calls go to https://host.
        /// </summary>
        public static string BaseUrl(string host)
        {
            var local = Environment.GetEnvironmentVariable("OUTSIDE_SERVICES_URL");
            return string.IsNullOrEmpty(local) ? "https://" + host : local.TrimEnd('/');
        }
    }
}
