using System.Collections;

namespace PictureViewer.EditPicture.ViewModels
{
    /// <summary>
    /// The edit window's view model. The AI edit view model of the viewer implements it and is the
    /// window's DataContext, so the window runs its AI operations.
    /// </summary>
    public interface EditPictureWindowViewModel
    {
        ICollection AIImageItems { get; }

        void OnNavigated(object param);
    }
}
