/*
 * Keeps the signed-in user's remaining points in one shared instance. IsPointsEnough refreshes the
 * account and the count before comparing, and CostPointsAsync records a spend against the user's
 * functions and lowers the cached count.
 */
using System.Threading.Tasks;
using Torlavex.AppBase;
using PictureViewer.Tool.Help;

namespace PictureViewer.Function.AiDrawing.Common.Helpers
{
    /// <summary>
    /// 用户点数：AI绘图扣点前的检查与扣除。点数记在用户的功能次数上，与AI修图共用。
    /// </summary>
    public class VipPointsHelper
    {
        public static VipPointsHelper Instance { get; } = new VipPointsHelper();

        /// <summary>
        /// 剩余点数；未登录为0
        /// </summary>
        public int Points { get; private set; }

        /// <summary>
        /// 重新获取用户信息和剩余点数
        /// </summary>
        public async Task InitializeAsync()
        {
            if (AppManager.Current.Account.IsLogin)
            {
                await AppManager.Current.Account.TryUpdateUserAsync();
            }
            // Login is checked again after the refresh, so a user who is no longer signed in gets
            // 0.
            Points = AppManager.Current.Account.IsLogin ? UserFunctionItemHelp.GetRemainingTimes(AppManager.Current.Account.User.Functions) : 0;
        }

        public async Task<bool> IsPointsEnough(int points)
        {
            await InitializeAsync();
            return Points >= points;
        }

        public Task CostPointsAsync(int points)
        {
            UserFunctionItemHelp.ProcessConsumption(AppManager.Current.Account.User.Functions, points);
            // The cached count drops locally without fetching the user again; the next
            // InitializeAsync replaces it.
            Points -= points;
            return Task.CompletedTask;
        }
    }
}
