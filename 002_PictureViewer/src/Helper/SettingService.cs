/*
 * One shared instance holds the language, which stays null until code sets it.
 */
namespace PictureViewer.Helper
{
    /// <summary>
    /// 运行时设置：当前界面语言（如 "zh-CN"），决定合并哪个 Languages/*.xaml。
    /// </summary>
    public class SettingService
    {
        public static SettingService Instance { get; } = new SettingService();

        public string Language { get; set; }
    }
}
