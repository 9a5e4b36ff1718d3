using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TWAINClient.Source
{
    /// <summary>
    /// Makes the imaging program that the setting SoftwareMode names take its next image.
    /// </summary>
    internal static class SoftwareSpecificMode
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Acts only while SoftwareMode is this mode: brings the program's main window to the
        /// front and sends it the keys of AcquireNextKeys.
        /// </summary>
        internal static void AcquireNext(string mode, string windowTitle)
        {
            var settings = CustomApplicationContext.MyIni;
            if (settings.Read("SoftwareMode", IniFile.IniTWAINClientSection) != mode)
                return;

            var program = Process.GetProcesses().FirstOrDefault(p => p.MainWindowHandle != IntPtr.Zero && p.MainWindowTitle.Contains(windowTitle));
            if (program == null)
            {
                Logger.ClioLogger(mode + " mode: " + windowTitle + " is not running");
                return;
            }

            var keys = settings.Read("AcquireNextKeys", IniFile.IniTWAINClientSection);
            SetForegroundWindow(program.MainWindowHandle);
            SendKeys.SendWait(keys);
            Logger.ClioLogger(mode + " mode: sent " + keys + " to " + program.MainWindowTitle);
        }
    }

    public static class EaglesoftSpecificMode
    {
        private const string PattersonImagingTitle = "Patterson Imaging";
        private const string EaglesoftTitle = "Eaglesoft";

        public static void PattersonImagingAcquireNext() { SoftwareSpecificMode.AcquireNext("PattersonImaging", PattersonImagingTitle); }
        public static void Eaglesoft12AcquireNext() { SoftwareSpecificMode.AcquireNext("Eaglesoft12", EaglesoftTitle); }
        public static void Eaglesoft15AcquireNext() { SoftwareSpecificMode.AcquireNext("Eaglesoft15", EaglesoftTitle); }
        public static void Eaglesoft17AcquireNext() { SoftwareSpecificMode.AcquireNext("Eaglesoft17", EaglesoftTitle); }
        public static void Eaglesoft18AcquireNext() { SoftwareSpecificMode.AcquireNext("Eaglesoft18", EaglesoftTitle); }
        public static void Eaglesoft19AcquireNext() { SoftwareSpecificMode.AcquireNext("Eaglesoft19", EaglesoftTitle); }
        public static void Eaglesoft20AcquireNext() { SoftwareSpecificMode.AcquireNext("Eaglesoft20", EaglesoftTitle); }
    }

    public static class CarestreamSpecificMode
    {
        private const string CSImagingTitle = "CS Imaging";

        public static void CSImagingAcquireNext() { SoftwareSpecificMode.AcquireNext("CSImaging", CSImagingTitle); }
    }

    public static class CustomMode
    {
        public static void CustomModeAcquireNext()
        {
            SoftwareSpecificMode.AcquireNext("Custom", CustomApplicationContext.MyIni.Read("CustomModeWindowTitle", IniFile.IniTWAINClientSection));
        }
    }

    public static class SidexisSpecificMode
    {
        private const string SidexisXGTitle = "SIDEXIS XG";

        public static void SidexisXGAcquireNext() { SoftwareSpecificMode.AcquireNext("SidexisXG", SidexisXGTitle); }
    }

    public static class CDRSpecificMode
    {
        private const string SchickCDRTitle = "CDR";

        public static void SchickCDRAcquireNext() { SoftwareSpecificMode.AcquireNext("SchickCDR", SchickCDRTitle); }
    }

    public static class Dexis9SpecificMode
    {
        private const string Dexis9Title = "DEXIS";

        public static void dexis9AutoAdvance() { SoftwareSpecificMode.AcquireNext("Dexis9", Dexis9Title); }
    }
}
