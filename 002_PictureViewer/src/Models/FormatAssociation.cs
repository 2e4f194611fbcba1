/*
 * One row that pairs a file extension with a checked flag. Both properties go through SetValue, so
 * bound views update when either one changes.
 */
using Torlavex.UI.Mvvm;

namespace PictureViewer.Models
{
    public class FormatAssociation : UIVm
    {
        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            set => SetValue(ref isChecked, value);
        }

        private string extension;
        public string Extension
        {
            get => extension;
            set => SetValue(ref extension, value);
        }
    }
}
