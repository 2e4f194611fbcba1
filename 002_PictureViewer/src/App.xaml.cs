using System.Windows;

namespace PictureViewer
{
    /// <summary>
    /// 应用程序：合并语言字典并创建 ViewModelLocator（资源 "Locator"）。
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
