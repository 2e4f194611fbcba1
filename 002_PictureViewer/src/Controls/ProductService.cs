using System.Reflection;
using TorlaVex.Config;

namespace PictureViewer.Controls
{
    /// <summary>
    /// What the About window shows: the product's name, version and contact address.
    /// </summary>
    public class ProductService
    {
        public string ProductName => AccountConfig.AppName;

        public string Version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

        public string Email => "support@vendor.example";
    }
}
