using System;
using System.IO;

namespace TWAINClient.Source
{
    public static class Logger
    {
        private static readonly string LogFile = Path.Combine(@"C:\ClioSensor", "ClioSensor.log");
        private static readonly object LogLock = new object();

        // Appends one timestamped line to the sensor log; called from the tray and watcher threads.
        public static void ClioLogger(string message)
        {
            lock (LogLock)
            {
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
            }
        }
    }
}
