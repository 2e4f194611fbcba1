using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// Welfare popup content for UserSpriteWindow (WelfareViewModel).
    /// </summary>
    public partial class WelfareControl : UserControl
    {
        public WelfareControl()
        {
            InitializeComponent();
        }
    }
}
