using Microsoft.Win32;

namespace PictureViewer.Converter.Util
{
    /// <summary>
    /// The pages' file picker. It meets WPF's OpenFileDialog only when shown, so the view models
    /// load where WPF is missing.
    /// </summary>
    public class ImageFileDialog
    {
        public string[] FileNames { get; private set; } = new string[0];

        public bool? ShowDialog()
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "图片文件|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff;*.webp;*.ico;*.heic;*.psd;*.svg|所有文件|*.*"
            };
            bool? result = dialog.ShowDialog();
            FileNames = dialog.FileNames;
            return result;
        }
    }
}
