/*
 * Keeps the user's points in two places: a "Points" item in the user's function list and an int in
 * the local store. Reads fall back to the store, and changes update the list item and write it
 * back to the store. GetPointsItem creates the item, seeded from the store, when the list lacks
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using Torlavex.AppBase;
using Torlavex.Models.App;

// The callers (AIEditViewModel, VipPointsHelper, MainWindowViewModel) all import PictureViewer.Tool.Help.
namespace PictureViewer.Tool.Help
{
    /// <summary>
    /// 用户点数：记在用户的功能次数上（FunctionId 为 <see cref="PointsFunctionId"/> 的一项），
    /// 并保存在本地存储中，供AI修图和AI绘图共用。
    /// </summary>
    public static class UserFunctionItemHelp
    {
        private const string PointsFunctionId = "Points";

        private const string UserScoreKey = "UserScore";

        /// <summary>
        /// 本地保存的点数
        /// </summary>
        public static int QueryUserScore()
        {
            // A store without the key yields 0.
            return AppManager.Current.DataManager.LocalStore.GetOrDefault(UserScoreKey, () => 0);
        }

        public static void SaveUserScore(int score)
        {
            AppManager.Current.DataManager.LocalStore.Set(UserScoreKey, score);
        }

        /// <summary>
        /// 用本地保存的点数更新用户的点数项
        /// </summary>
        public static void UpdateTimes(List<UserFunctionItem> functions)
        {
            GetPointsItem(functions).Count = QueryUserScore();
        }

        /// <summary>
        /// 剩余点数；用户还没有点数项时为本地保存的点数
        /// </summary>
        public static int GetRemainingTimes(List<UserFunctionItem> functions)
        {
            // Unlike GetPointsItem, this only reads and never adds the item to the list.
            return functions.FirstOrDefault(x => x.FunctionId == PointsFunctionId)?.Count ?? QueryUserScore();
        }

        /// <summary>
        /// 扣除点数
        /// </summary>
        public static void ProcessConsumption(List<UserFunctionItem> functions, int times)
        {
            var item = GetPointsItem(functions);
            // With 10 in the store and no item, the item is created with 10, and times 3 leaves 7
            // in both the list and the store.
            item.Count -= times;
            SaveUserScore(item.Count);
        }

        private static UserFunctionItem GetPointsItem(List<UserFunctionItem> functions)
        {
            var item = functions.FirstOrDefault(x => x.FunctionId == PointsFunctionId);
            if (item == null)
            {
                item = new UserFunctionItem { FunctionId = PointsFunctionId, Count = QueryUserScore() };
                functions.Add(item);
            }

            return item;
        }
    }
}
