/*
 * Dialog view model that lists fixed uninstall reasons, takes an optional e-mail and returns a
 * bool result to its host. The constructor fills itemData with eight reasons and wires two
 * commands. One command sets Result to false. The other joins the checked reason names and the
 * e-mail with '#' and sets Result to true. Both then call CloseAction, which the host must assign
 * first. ToastViewData is a default view over itemData, created on first access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using HandyControl.Controls;

namespace Uninstall.ViewModels
{
    public class UninstallInfomatVM : ViewModelBase, IDialogResultable<bool>
    {
        public bool Result { get; set; }
        /// <summary>
        /// The commands call this without a null check, so the host has to set it before either
        /// command can run.
        /// </summary>
        public Action CloseAction { get; set; }

        public RelayCommand SendReportInstallCMD { get; set; }
        public RelayCommand SendReportCMD { get; set; }

        public ObservableCollection<InfomatModel> itemData { get; set; } = new ObservableCollection<InfomatModel>();

        private ICollectionView toastViewData;

        /// <summary>
        /// 列表绑定视图
        /// </summary>
        public ICollectionView ToastViewData
        {
            get
            {
                if (toastViewData == null)
                {
                    // CollectionViewSource hands back the default view shared by every binding to
                    // itemData, so sorting or filtering it shows everywhere.
                    toastViewData = CollectionViewSource.GetDefaultView(itemData);
                }
                return toastViewData;
            }
        }

        private string mails;

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Mails
        {
            get { return mails; }
            // This setter raises no PropertyChanged, so changes made from code are not pushed to
            // the view.
            set { mails = value; }
        }

        private InfomatModel seleItem;

        public InfomatModel SeleItem
        {
            get { return seleItem; }
            set
            {
                seleItem = value;
                RaisePropertyChanged("SeleItem");
            }
        }

        private List<InfomatModel> selectItemList;

        public List<InfomatModel> SelectItemList
        {
            get { return selectItemList; }
            set { selectItemList = value; }
        }

        public UninstallInfomatVM()
        {
            GetListBoxSource();
            SendReportCMD = new RelayCommand(SendReportCMDAction);
            SendReportInstallCMD = new RelayCommand(SendReportInstallCMDAction);
        }

        /// <summary>
        /// 不卸载，关闭弹窗
        /// </summary>
        private void SendReportCMDAction()
        {
            Result = false;
            CloseAction.Invoke();
        }
        /// <summary>
        /// Joins the names of checked items with '#' in list order. Items A and C checked give
        /// "A#C"; none checked gives an empty string.
        /// </summary>
        private string GetSelectMsg()
        {
            string selectmsg = "";
            foreach (var item in itemData)
            {
                if (item.IsSelect)
                {
                    if (!string.IsNullOrEmpty(selectmsg))
                    {
                        selectmsg = selectmsg + "#" + item.Name;
                    }
                    else
                    {
                        selectmsg = item.Name;
                    }
                }
            }

            return selectmsg;
        }

        /// <summary>
        /// 汇总卸载原因并确认卸载
        /// </summary>
        private void SendReportInstallCMDAction()
        {
            string selectmsg = GetSelectMsg();

            if (!string.IsNullOrEmpty(Mails))
            {
                // With no reasons checked and an e-mail m entered, the result is "#m".
                selectmsg = selectmsg + "#" + Mails;
            }

            Result = true;
            CloseAction.Invoke();
        }

        /// <summary>
        /// 获取listbox列表
        /// </summary>
        public void GetListBoxSource()
        {
            // IDs run from 0 to 7 in insertion order, which is also the display order.
            itemData.Add(new InfomatModel() { Name = "使用的少，不需要继续使用", ID = 0 });
            itemData.Add(new InfomatModel() { Name = "不想开通会员", ID = 1 });
            itemData.Add(new InfomatModel() { Name = "使用时，崩溃卡顿", ID = 2 });
            itemData.Add(new InfomatModel() { Name = "会员太贵", ID = 3 });
            itemData.Add(new InfomatModel() { Name = "无法注册登录", ID = 4 });
            itemData.Add(new InfomatModel() { Name = "功能少，找不到想要的功能", ID = 5 });
            itemData.Add(new InfomatModel() { Name = "其他", ID = 6 });
            itemData.Add(new InfomatModel() { Name = "清理功能不好用", ID = 7 });
        }
    }

    /// <summary>
    /// One reason row; IsSelect raises no change notification and is only read when the confirm
    /// command runs.
    /// </summary>
    public class InfomatModel
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public bool IsSelect { get; set; }
    }
}
