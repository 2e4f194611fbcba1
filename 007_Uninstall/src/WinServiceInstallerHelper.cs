/*
 * Lazily created singleton that installs or removes the NPService background service, filling the
 * install arguments from the package channel. Install sets the source name and package and assigns
 * Sem_ values by channel. For the BDSEM and QH360SEM channels it then overrides those values from
 * a JSON file, source.vid, in the package's roaming AppData folder. Install swallows every
 * exception, while Uninstall lets them through.
 */
using Torlavex.Models;
using Newtonsoft.Json;
using NPService;
using System;
using System.Collections.Generic;
using System.IO;
using Torlavex.Models.App;

namespace Uninstall
{
    public class WinServiceInstallerHelper
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the one instance thread-safely on the first
        /// read of Instance.
        /// </summary>
        private static readonly Lazy<WinServiceInstallerHelper> installerHelper = new Lazy<WinServiceInstallerHelper>(() => { return new WinServiceInstallerHelper(); });

        private WinServiceInstallerHelper()
        { }

        public static WinServiceInstallerHelper Instance
        {
            get { return installerHelper.Value; }
        }

        public void Install()
        {
            try
            {
                var installConfig = new NPServiceInstallerArgs
                {
                    SourceName = "看图王",
                    SourcePackage = TorlaVex.Config.AccountConfig.PackageName,
                    SourcePlatform = TorlaVex.Config.AccountConfig.PackageChannel.ToString()
                };

                installConfig.SourceName = GetAppName();

                // BDSEM and QH360SEM fall to the default branch here, so any key missing from
                // source.vid leaves that field at "0".
                SetSemValue(ref installConfig);

                if (TorlaVex.Config.AccountConfig.PackageChannel == PublishPlatform.BDSEM || TorlaVex.Config.AccountConfig.PackageChannel == PublishPlatform.QH360SEM)
                {
                    // The path is <roaming AppData>\<PackageName>\Configs\source.vid for the
                    // current user.
                    string vidPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                   TorlaVex.Config.AccountConfig.PackageName, "Configs", "source.vid");
                    if (File.Exists(vidPath))
                    {
                        string jsonContent = File.ReadAllText(vidPath);
                        // The file must hold a flat JSON object of strings. Malformed JSON throws
                        // into the catch below and skips InstallAsync entirely, while a JSON null
                        // leaves the defaults in place.
                        var dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonContent);

                        if (dictionary != null)
                        {
                            // Keys match case-sensitively as written; for example "keywordId"
                            // fills Sem_Kid and "qhclickid" fills Sem_ClickId.
                            if (dictionary.TryGetValue("planid", out string planid))
                            {
                                installConfig.Sem_PlanId = planid;
                            }
                            if (dictionary.TryGetValue("creativeid", out string creativeid))
                            {
                                installConfig.Sem_CreativeId = creativeid;
                            }
                            if (dictionary.TryGetValue("keywordId", out string keywordId))
                            {
                                installConfig.Sem_Kid = keywordId;
                            }
                            if (dictionary.TryGetValue("groupid", out string groupId))
                            {
                                installConfig.Sem_GroupId = groupId;
                            }
                            if (dictionary.TryGetValue("qhclickid", out string clickId))
                            {
                                installConfig.Sem_ClickId = clickId;
                            }
                        }
                    }


                }


                // The returned task is not awaited, so only exceptions thrown before InstallAsync
                // returns reach the catch.
                NPServiceInstaller.InstallAsync(installConfig);
            }
            catch { }
        }
        /// <summary>
        /// Each listed channel writes one digit to all five Sem_ fields; for example Qihu360 sets
        /// every field to "4", and any unlisted channel gets "0".
        /// </summary>
        private void SetSemValue(ref NPServiceInstallerArgs installConfig)
        {
            switch (TorlaVex.Config.AccountConfig.PackageChannel)
            {
                case PublishPlatform.Onlinedown:
                    installConfig.Sem_PlanId = "3"; installConfig.Sem_CreativeId = "3"; installConfig.Sem_Kid = "3"; installConfig.Sem_GroupId = "3"; installConfig.Sem_ClickId = "3";
                    break;
                case PublishPlatform.Qihu360:
                    installConfig.Sem_PlanId = "4"; installConfig.Sem_CreativeId = "4"; installConfig.Sem_Kid = "4"; installConfig.Sem_GroupId = "4"; installConfig.Sem_ClickId = "4";
                    break;
                case PublishPlatform.LenovoIntermodal:
                    installConfig.Sem_PlanId = "1"; installConfig.Sem_CreativeId = "1"; installConfig.Sem_Kid = "1"; installConfig.Sem_GroupId = "1"; installConfig.Sem_ClickId = "1";
                    break;
                case PublishPlatform.QihuIntermodal:
                    installConfig.Sem_PlanId = "2";
                    installConfig.Sem_CreativeId = "2";
                    installConfig.Sem_Kid = "2";
                    installConfig.Sem_GroupId = "2";
                    installConfig.Sem_ClickId = "2";
                    break;
                case PublishPlatform.YS2345:
                    installConfig.Sem_PlanId = "5";
                    installConfig.Sem_CreativeId = "5";
                    installConfig.Sem_Kid = "5";
                    installConfig.Sem_GroupId = "5";
                    installConfig.Sem_ClickId = "5";
                    break;
                case PublishPlatform.YS2345A:
                    installConfig.Sem_PlanId = "6";
                    installConfig.Sem_CreativeId = "6";
                    installConfig.Sem_Kid = "6";
                    installConfig.Sem_GroupId = "6";
                    installConfig.Sem_ClickId = "6";
                    break;
                default:
                    installConfig.Sem_PlanId = "0";
                    installConfig.Sem_CreativeId = "0";
                    installConfig.Sem_Kid = "0";
                    installConfig.Sem_GroupId = "0";
                    installConfig.Sem_ClickId = "0";
                    break;
            }
        }
        /// <summary>
        /// Unlike MainWindow.GetAppName, BZ is not special-cased here and gets the default name.
        /// </summary>
        public string GetAppName()
        {
            switch (TorlaVex.Config.AccountConfig.PackageChannel)
            {
                case PublishPlatform.QihuIntermodal:
                case PublishPlatform.QihuAlliances:
                    return "幂果看图王";
                default:
                    return "看图王";
            }
        }

        public void Uninstall()
        {
            // Any exception from NPServiceInstaller.Uninstall propagates to the caller.
            NPServiceInstaller.Uninstall();
        }
    }
}
