/*
 * On its first Loaded event the page hides the TransformLayout's adorner, then fits the layout to
 * the first image's size within the canvas size through DesignImageHelper.AdaptBorder. Later
 * Loaded events, raised when the page re-enters the visual tree, change nothing.
 */
using PictureViewer.Function.PrintDesign.Helper;
using PictureViewer.Function.PrintDesign.Model;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.Function.PrintDesign.Controls
{
    /// <summary>
    /// OneImgPerPaperPage.xaml 的交互逻辑
    /// </summary>
    public partial class OneImgPerPaperPage : UserControl
    {
        public bool IsFirstLoad { get; set; } = true;
        public OneImgPerPaperPage(PrintDesignModel datacontext)
        {
            InitializeComponent();
            DataContext = datacontext;
            this.Loaded += OneImgPerPaperPage_Loaded;
        }

        private void OneImgPerPaperPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsFirstLoad)
            {
                PrintDesignModel model = (PrintDesignModel)this.DataContext;
                TFLayout.IsShowAdorner = false;
                // Image and canvas sizes go to AdaptBorder as plain numbers.
                double imgW = model.FirstImage.Width;
                double imgH = model.FirstImage.Height;
                double canvasW = model.CanvasSize.Width;
                double canvasH = model.CanvasSize.Height;
                DesignImageHelper.AdaptBorder(this.TFLayout, imgW, imgH, canvasW, canvasH);
                // The flag is cleared only after fitting, so if AdaptBorder throws, the next
                // Loaded tries again.
                IsFirstLoad=false;
            }
        }
    }
}
