/*
 * Contract for showing pages by key inside the ContentControl given to SetNavigateHost, optionally
 * with a parameter, and for going back.
 */
using System.Windows.Controls;

namespace PictureViewer.Interfaces
{
    /// <summary>
    /// 导航接口：把页面放进导航容器
    /// </summary>
    public interface INavigateService
    {
        string PreviewPageKey { get; }

        string CurrentPageKey { get; }

        void GoBack();

        void NavigateTo(string pageKey);

        void NavigateTo(string pageKey, object parameter);

        void SetNavigateHost(ContentControl control);
    }
}
