/*
 * Code-behind that puts the view model's CAD editor control into a WindowsFormsHost and swaps in
 * the new control whenever the view model reports a changed CADEditor.
 */
using PictureViewer.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// CADImageView.xaml 的交互逻辑
    /// </summary>
    public partial class CADImageView : UserControl
    {
        public CADImageView()
        {
            InitializeComponent();
            // 视图模型每次加载图纸都会新建编辑控件，放入 WindowsFormsHost
            if (DataContext is CADImageViewModel vm)
            {
                wfh.Child = vm.CADEditor;
                vm.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(CADImageViewModel.CADEditor))
                    {
                        wfh.Child = vm.CADEditor;
                    }
                };
            }
        }
    }
}
