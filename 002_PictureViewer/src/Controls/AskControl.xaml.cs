using System.Windows.Controls;

namespace PictureViewer.Controls
{
    /// <summary>
    /// The yes/no dialog's view; its AskViewModel comes from DialogExtension.Initialize.
    /// </summary>
    public partial class AskControl : UserControl
    {
        public AskControl()
        {
            InitializeComponent();
        }
    }
}
