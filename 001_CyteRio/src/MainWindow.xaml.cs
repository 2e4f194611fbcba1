using System.Windows;
using System.Windows.Media.Animation;

namespace CyteRio;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Loads MainWindow.xaml; without this call the window gets none of its markup.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
    }
}
