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
            // 002 reuses an open window with a new view model: drops must reach that one too.
            DataContextChanged += (sender, e) =>
            {
                if (IsLoaded)
                {
                    (DataContext as ConvertMainViewModel)?.LoadedCommand.Execute(this);
                }
            };
        }
    }
}
