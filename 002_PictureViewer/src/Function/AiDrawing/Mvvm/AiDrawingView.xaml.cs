/*
 * The AI drawing window; when it loads, it runs the view model's ViewLoadedCommand.
 */
using System.Windows;

namespace PictureViewer.Function.AiDrawing.Mvvm
{
    /// <summary>
    /// AI绘图窗口
    /// </summary>
    public partial class AiDrawingView : Window
    {
        public AiDrawingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing runs when DataContext is not an AiDrawingViewModel.
        /// </summary>
        private void AiDrawing_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as AiDrawingViewModel)?.ViewLoadedCommand.Execute(null);
        }
    }
}
