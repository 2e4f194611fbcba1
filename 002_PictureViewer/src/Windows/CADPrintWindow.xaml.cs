/*
 * Window for printing a CAD drawing. The second constructor makes the application's main window
 * the owner and hands the given CADEditorControl to the CADPrintWindowVM used as DataContext.
 */
using CADImport;
using CADImport.CADImportControls;
using HandyControl.Tools.Extension;
using PictureViewer.ViewModels;
using System.Windows;
using System.Windows.Controls;
using static HandyControl.Controls.Dialog;

namespace PictureViewer.Windows
{
    /// <summary>
    /// CADPrintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CADPrintWindow : Window
    {
        public CADPrintWindow()
        {
            InitializeComponent(); 
        }
        public CADPrintWindow(CADEditorControl cadEditorControl)
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
            // This runs after InitializeComponent, so a DataContext declared in XAML already
            // exists; any other DataContext type leaves the editor unassigned.
            if (this.DataContext is CADPrintWindowVM viewModel)
            {
                viewModel.cADEditor = cadEditorControl;
            }
        }
    }
}
