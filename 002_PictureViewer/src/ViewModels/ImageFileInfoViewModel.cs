/*
 * Empty view model with no state or commands of its own beyond UIVm.
 */
using Torlavex.UI.Mvvm;

namespace PictureViewer.ViewModels
{
    public class ImageFileInfoViewModel:UIVm
    {
        public ImageFileInfoViewModel()
        {
            
        }
    }
}
