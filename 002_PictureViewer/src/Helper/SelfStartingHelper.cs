/*
 * Manages starting the app at logon in two independent ways: a Task Scheduler task with a logon
 * trigger, and a value under the current user's Run registry key. Both launch the entry assembly
 * with the argument "BootAutoRun". The task methods check for an existing task first, so adding or
 * deleting twice changes nothing. Every method catches exceptions; those that return a value give
 * false on failure. The name field names the task, and regName names the Run value.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

namespace PictureViewer.Helper
{
    internal class SelfStartingHelper
    {
        private static string exePath = Assembly.GetEntryAssembly().Location;
        private static string name = "TorlaVex Photo Viewer";
        private static string regName = "CyteRio";

        public static bool IsBootAutoRunExist()
        {
            return IsExist(name);
        }

        public static void AddBootAutoRun()
        {
            if (!IsExist(name))
            {
                // Runs only when no task with that name is found in any folder; AddScheduledTask
                // also checks the root folder again itself.
                AddScheduledTask(name, exePath, "Automatically start the program upon startup,default to minimize", "BootAutoRun");
            }
        }

        public static void DeleteBootAutoRun()
        {
            if (IsExist(name))
            {
                // DeleteScheduledTask only looks for the task in the root folder.
                DeleteScheduledTask(name);
            }
        }

        public static bool SelfRunning(bool isEnable)
        {
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                // Opened writable so values can be set or deleted; a missing Run key is created.
                RegistryKey runKey = currentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (runKey == null)
                {
                    runKey = currentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                }
                if (isEnable)
                {
                    // The path is quoted so spaces in it do not split the command, and BootAutoRun
                    // follows as the argument.
                    runKey.SetValue(regName, "\"" + exePath + "\" BootAutoRun", RegistryValueKind.String);
                    runKey.Close();
                }
                else
                {
                    // Compares value names case-insensitively, as the registry does, before
                    // deleting.
                    foreach (string valueName in runKey.GetValueNames())
                    {
                        if (valueName.ToUpper() == regName.ToUpper())
                        {
                            runKey.DeleteValue(regName);
                            runKey.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            // True means no exception occurred, not that a value existed to delete.
            return true;
        }

        public static bool IsExistByReg()
        {
            try
            {
                RegistryKey runKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (runKey != null)
                {
                    object value = runKey.GetValue(regName, RegistryValueKind.String);
                    // True only when the stored command matches exactly what SelfRunning writes,
                    // quotes included; an entry for another path gives false.
                    if (value != null && value.ToString().Equals("\"" + exePath + "\" BootAutoRun"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true without changes if the root folder already has a task named appID.
        /// Otherwise it registers a task that runs the program at logon as the current user with
        /// highest privileges. Its battery settings are off, so it starts and keeps running on
        /// battery.
        /// </summary>
        private static bool AddScheduledTask(string appID, string appNamePath, string remark, string arguments = null)
        {
            try
            {
                using (TaskService taskService = new TaskService())
                {
                    if (taskService.RootFolder.Tasks.Exists(appID))
                    {
                        return true;
                    }
                    TaskDefinition definition = taskService.NewTask();
                    definition.RegistrationInfo.Description = remark;
                    definition.Principal.UserId = Environment.UserName;
                    definition.Principal.LogonType = TaskLogonType.InteractiveToken;
                    definition.Principal.RunLevel = TaskRunLevel.Highest;
                    definition.Triggers.Add(new LogonTrigger());
                    definition.Actions.Add(new ExecAction(appNamePath, arguments, null));
                    definition.Settings.StopIfGoingOnBatteries = false;
                    definition.Settings.DisallowStartIfOnBatteries = false;
                    taskService.RootFolder.RegisterTaskDefinition(appID, definition);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool DeleteScheduledTask(string appID)
        {
            try
            {
                using (TaskService taskService = new TaskService())
                {
                    if (taskService.RootFolder.Tasks.Exists(appID))
                    {
                        // Passing true would throw for a missing task, but the Exists check above
                        // rules that case out.
                        taskService.RootFolder.DeleteTask(appID, true);
                        return true;
                    }
                    // False when the root folder has no task with that name.
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsExist(string name)
        {
            try
            {
                using (TaskService taskService = new TaskService())
                {
                    // The second argument makes FindTask search subfolders as well as the root
                    // folder.
                    return taskService.FindTask(name, true) != null;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
