/*
 * Configures log4net: makes sure the log folder under local application data exists, publishes its
 * path as the global DirPath property, then loads Log.config from the install folder. When that
 * file is missing, it uses the application's own configuration instead. Any failure is swallowed
 * silently, which leaves logging unconfigured.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using Bugsnag;

namespace Caltevel.Core.Helpers
{
    public class Logger
    {
        public static void Setup()
        {
            try
            {
                var Log4NetConfigPath = Path.Combine(Utility.GetInstallFolder(), "Log.config");
                var LogPath = Utility.GetLogFolder();

                if (!Directory.Exists(LogPath))
                {
                    Directory.CreateDirectory(LogPath);
                }

                // This is set before Configure so that a configuration referring to DirPath can
                // resolve it when its appenders are built.
                log4net.GlobalContext.Properties["DirPath"] = LogPath;

                if (!File.Exists(Log4NetConfigPath))
                {
                    XmlConfigurator.Configure();
                }
                else
                {
                    XmlConfigurator.Configure(new FileInfo(Log4NetConfigPath));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
