using System.Windows.Controls;
using System.Windows.Input;
using PictureViewer.EditPicture.Service;
using PictureViewer.ViewModels;

namespace PictureViewer.View
{
    /// <summary>
    /// The edit page: the picture with its draw, text and crop layers, and the tools of EditViewModel.
    /// </summary>
    public partial class EditView : UserControl
    {
        public EditView()
        {
            InitializeComponent();

            // EditViewModel burns the draw and text layers into the picture through the service.
            EditLayerService.Instance.DrawLayer = drawLayer;
            EditLayerService.Instance.TextLayer = textLayer;
            EditLayerService.Instance.CropLayer = cropLayer;
        }

        /// <summary>
        /// A click on the crop layer puts the crop box's top-left corner there.
        /// </summary>
        private void cropLayer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((EditViewModel)DataContext).CropPoint = e.GetPosition(cropLayer);
        }
    }
}
