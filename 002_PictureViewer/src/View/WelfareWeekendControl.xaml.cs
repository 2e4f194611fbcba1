using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// Welfare popup content for UserSpriteWindow (WelfareViewModel).
    /// </summary>
    public partial class WelfareWeekendControl : UserControl
    {
        public WelfareWeekendControl()
        {
            InitializeComponent();
        }
    }
}
