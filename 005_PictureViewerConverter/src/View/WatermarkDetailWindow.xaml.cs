/*
 * Wraps a WatermarkDetailViewModel in a window: the view model becomes the DataContext, can close
 * the window through CloseAction, and runs its LoadedCommand once the window has loaded.
 */
using PictureViewer.Converter.ViewModel;
using System.Windows;

namespace PictureViewer.Converter.View
{
    public partial class WatermarkDetailWindow : Window
    {
        public WatermarkDetailWindow(WatermarkDetailViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.CloseAction = Close;
            Loaded += (sender, e) => viewModel.LoadedCommand.Execute(null);
        }
    }
}
