using System;
using System.Linq;
using System.Windows.Forms;
using NLog;
using NLog.Targets;
using PC_Config_Software.Properties;
using PC_Config_Software.Utility;

namespace PC_Config_Software.App
{
    static class Program
    {
        /// <summary>
        /// One instance per machine (the assembly's [Guid] names the mutex); a second start ends
        /// at once. Settings of an earlier version are carried over on the first start of a new one.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (Settings.Default.UpgradeRequired)
            {
                Settings.Default.Upgrade();
                Settings.Default.UpgradeRequired = false;
                Settings.Default.Save();
            }

            // The file log as EldaLia configures it, under the update folder.
            if (LogManager.Configuration == null)
            {
                var config = new NLog.Config.LoggingConfiguration();
                config.AddTarget(new FileTarget
                {
                    Name = "file",
                    FileName = (NLog.Layouts.Layout)"${var:basedir}/logs/Fresco Studio/log.txt",
                    Layout = (NLog.Layouts.Layout)"${longdate}|${level:uppercase=true}|${logger}|${message}|${exception:format=ToString}"
                });
                config.AddRule(LogLevel.Debug, LogLevel.Fatal, config.AllTargets.First(), "*");
                LogManager.Configuration = config;
            }
            LogManager.Configuration.Variables["basedir"] = string.IsNullOrEmpty(Settings.Default.DefaultUpdateDirectory) ? Core.Common.DefaultUpdateDirectory : Settings.Default.DefaultUpdateDirectory;

            try
            {
                using (new SingleGlobalInstance(1000))
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    if (WpfHost.Available) WpfHost.StartApplication();
                    Application.Run(new MainForm());
                }
            }
            catch (SingleGlobalInstance.SingleGlobalInstanceException)
            {
                LogManager.GetCurrentClassLogger().Info("Another instance is running");
            }
        }
    }
}
