using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// Rating prompt shown in the "Main" dialog host (ScoreViewModel).
    /// </summary>
    public partial class ScoreControl : UserControl
    {
        public ScoreControl()
        {
            InitializeComponent();
        }
    }
}
