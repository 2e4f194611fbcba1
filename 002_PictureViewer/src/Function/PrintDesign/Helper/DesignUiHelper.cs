/*
 * Builds the page control that renders a PrintDesignModel, chosen by its ImageLayoutStyle.
 */
using PictureViewer.Function.PrintDesign.Controls;
using PictureViewer.Function.PrintDesign.Model;
using System.Windows;

namespace PictureViewer.Function.PrintDesign.Helper
{
    public class DesignUiHelper
    {
        /// <summary>
        /// Each control receives the model itself. PrintDesignModel calls this in its constructor
        /// and whenever its layout style, canvas size or ID photo style changes. An unmatched style
        /// yields a bare UIElement.
        /// </summary>
        public static UIElement GenerateDesignControl(PrintDesignModel model)
        {
            if (model.ImageLayoutStyle == ImageLayoutStyle.PERPAGE1)
            {
                return new OneImgPerPaperPage(model);
            }
            else if (model.ImageLayoutStyle == ImageLayoutStyle.PERPAGE2)
            {
                return new OnePageMultiImagePage(model);
            }
            else if (model.ImageLayoutStyle == ImageLayoutStyle.IDCARD)
            {
                return new IdCardPage(model);

            }
            else if (model.ImageLayoutStyle == ImageLayoutStyle.IDPHOTO)
            {
                return new IdPhotoPage(model);
            }
            else { return new UIElement(); }
        }
    }
}
