/*
 * Builds a page by reflection from a type name, passes the optional parameter to the page's data
 * context, and shows the page in a host ContentControl. SetNavigateHost must be called before
 * navigating, because NavigateTo writes straight into NavigationHostingView. CurrentPageKey and
 * PreviewPageKey hold the last two pages, and GoBack navigates to the earlier one, so repeated
 * calls switch between the two.
 */
using PictureViewer.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.Navigation
{
    /// <summary>
    /// 实现导航接口
    /// 将页面关联类实例化，注入到“导航容器”中【ContentControl】
    /// </summary>
    public class NavigateService : INavigateService
    {
        public NavigateService()
        {
        }

        public void GoBack()
        {
            NavigateTo(PreviewPageKey);
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            // A repeat visit is skipped only when there is no parameter, so any parameter rebuilds
            // the page.
            if (pageKey == CurrentPageKey && parameter == null)
            {
                return;
            }
            // The string parameter is a file path. Its upper-cased extension, such as ".JPG", must
            // be in the allowed list, or a three-second warning is shown and the current page
            // stays.
            if (parameter is string filePath && pageKey == NavigatablePageNames.DisplayImageView)
            {

                // 检查文件是否有效
                if (!PictureViewer.Tool.SetAssoicateService.extension.Contains(Path.GetExtension(filePath).ToUpper()))
                {
                    HandyControl.Controls.Growl.Warning(new HandyControl.Data.GrowlInfo
                    {
                        WaitTime = 3,
                        ShowDateTime = false,
                        Message = PictureViewer.Tool.Help.LanguageHelper.GetValue("FileNotValid")
                    });
                    return;
                }
            }

            // pageKey must be a full type name in this assembly with a public parameterless
            // constructor.
            var page = Assembly.GetExecutingAssembly().GetType(pageKey).GetConstructor(new Type[] { }).Invoke(new object[] { });
            if (page is Control control)
            {
                if (control.DataContext is INavigatableModel model)
                {
                    // 通知DataContext页面已导航
                    model.OnNavigated(parameter);
                }
            }


            NavigationHostingView.Content = page;

            // The old current key must be saved before it is overwritten.
            PreviewPageKey = CurrentPageKey;
            CurrentPageKey = pageKey;
        }

        public string PreviewPageKey { get; private set; }
        public string CurrentPageKey { get; private set; } = NavigatablePageNames.DefaultView;
        public ContentControl NavigationHostingView { get; set; }

        public void SetNavigateHost(ContentControl control)
        {
            if (control == null)
            {
                return;
            }
            NavigationHostingView = control;
        }
    }
}
