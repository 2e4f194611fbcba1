using PictureViewer.Converter.ViewModel;
using System.Windows;

namespace PictureViewer.Converter.View
{
    public partial class ConvertMainWindow : Window
    {
        public ConvertMainWindow()
        {
            InitializeComponent();
            Loaded += (sender, e) => (DataContext as ConvertMainViewModel)?.LoadedCommand.Execute(this);
        }
    }
}
