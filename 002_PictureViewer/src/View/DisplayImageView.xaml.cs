using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PictureViewer.ViewModels;

namespace PictureViewer.View
{
    /// <summary>
    /// DisplayImageView.xaml 的交互逻辑：加载后把自身交给视图模型（LoadedCommand）。
    /// </summary>
    public partial class DisplayImageView : UserControl
    {
        public DisplayImageView()
        {
            InitializeComponent();
        }

        private void DisplayImageView_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as DisplayImageViewModel)?.LoadedCommand.Execute(this);
        }

        private void cimViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            cimViewer.MouseWheelMove(e);
            e.Handled = true;
        }
    }
}
