/*
 * Page for laying out several images on one sheet; the constructor loads its XAML and takes the
 * shared PrintDesignModel as its DataContext.
 */
using PictureViewer.Function.PrintDesign.Model;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.Function.PrintDesign.Controls
{
    /// <summary>
    /// OnePageMultiImagePage.xaml 的交互逻辑
    /// </summary>
    public partial class OnePageMultiImagePage : UserControl
    {
        public bool IsFirstLoad { get; set; } = true;
        public OnePageMultiImagePage(PrintDesignModel datacontext)
        {
            InitializeComponent();
            DataContext = datacontext;
            this.Loaded += OnePageMultiImagePage_Loaded;
        }

        private void OnePageMultiImagePage_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
