// The discount offer that GetDiscountsPageVm drives, shown in the confirmation page's pickerBtn
// (it takes that page's GetDiscountsPageVm as DataContext).
using System.Windows.Controls;

namespace Uninstall.Pages
{
    /// <summary>
    /// 领取优惠页面
    /// </summary>
    public partial class GetDiscountsPage : UserControl
    {
        public GetDiscountsPage()
        {
            InitializeComponent();
        }
    }
}
