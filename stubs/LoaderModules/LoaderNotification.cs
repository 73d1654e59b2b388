// Example notification plug-in of the loader: the loader's NotificationDll setting names this
// assembly, and SERVICE_LOADER.run_notification_dll calls Run with [NotificationArgs?, "/state=N"]
// (0 Loaded, 1 Unloaded, 2 LoadFailure, 3 UnloadFailure). It records each call as one line
// "time: args" in TalriVia.LoaderModules.notifications.txt beside this dll.
using System;
using System.IO;

namespace TalriVia
{
    public class LoaderNotification
    {
        public void Run(string[] argv)
        {
            string file = Path.ChangeExtension(typeof(LoaderNotification).Assembly.Location, ".notifications.txt");
            File.AppendAllText(file, DateTime.Now.ToString("s") + ": " + String.Join(" ", argv) + Environment.NewLine);
        }
    }
}
