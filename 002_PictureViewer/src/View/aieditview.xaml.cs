/*
 * Code-behind for a user control that sends mouse-wheel input from its grid straight to the
 * cimViewer element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PictureViewer.View
{
    /// <summary>
    /// AIEditView.xaml 的交互逻辑
    /// </summary>
    public partial class AIEditView : UserControl
    {
        public AIEditView()
        {
            InitializeComponent();
        }

        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            cimViewer.MouseWheelMove(e);
            // Marking the preview event handled also marks the bubbling wheel event, so only
            // cimViewer reacts.
            e.Handled = true;
        }


    }





}
