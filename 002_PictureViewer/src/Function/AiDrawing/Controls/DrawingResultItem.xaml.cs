/*
 * The view of a result card; when it loads, it triggers its view model's LoadedCommand.
 */
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.Function.AiDrawing.Controls
{
    /// <summary>
    /// 绘图结果卡片，DataContext为DrawingResultItemVM
    /// </summary>
    public partial class DrawingResultItem : UserControl
    {
        public DrawingResultItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fires on every Loaded event, and does nothing when DataContext is not a
        /// DrawingResultItemVM.
        /// </summary>
        private void DrawingResultItem_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as DrawingResultItemVM)?.LoadedCommand.Execute(null);
        }
    }
}
