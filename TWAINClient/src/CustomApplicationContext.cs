/*
 * Runs the program as a tray icon with no main window. The constructor builds the icon and its
 * menu, starts two folder watchers, creates the TwainClient, prunes old cached images and log
 * files, and deletes any leftover transfer.pass file. Each time the menu opens, TwainClient's
 * entries are added first, followed by the fixed items. A new .bmp in the cache folder can trigger
 * a preview in the main form, and a new .pass file is deleted; both then run the auto-advance
 * sequence. The settings and details forms are single-instance, and their fields are reset to null
 * when the form closes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Linq;
using TWAINClient.Properties;
using TWAINClient.Source;
using System.Windows.Forms;

namespace TWAINClient
{
    public class CustomApplicationContext : ApplicationContext
    {
        private readonly TwainClient twainClient;
        private DetailsForm detailsForm;
        private SettingsForm settingsForm;
        private IContainer components;
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Shared settings file read by UpdateCache and by the static cache-watcher handler.
        /// </summary>
        internal static IniFile MyIni = new IniFile(@"C:\ClioSensor\ClioSensor.ini");
        private static readonly string DefaultTooltip = "Clio Connect"; //assign the name to the tooltip

        public CustomApplicationContext()
        {
            InitializeContext();
            Logger.ClioLogger("Initializing client...");
            twainClient = new TwainClient(notifyIcon);
            notifyIcon.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            Logger.ClioLogger("About to update cache...");
            UpdateCache();
            DeletePassFile();
        }

        /// <summary>
        /// Removes the fixed-name transfer.pass marker. It runs at startup so a marker that is
        /// already present is cleared, and again whenever the pass watcher sees a .pass file
        /// created.
        /// </summary>
        private static void DeletePassFile()
        {
            var passFile = Path.Combine(@"C:\Clio TWAIN", "transfer.pass");

            if (File.Exists(passFile))
            {
                Logger.ClioLogger("Deleting Pass File");
                File.Delete(passFile);
            }
        }

        private void UpdateCache()
        {
            string clioDirectory = @"C:\Clio TWAIN";
            string[] imageFolders = { clioDirectory, clioDirectory + @"\CachedImages", clioDirectory + @"\CachedImages\Processed" };
            // The retention period comes from the settings file. The parse happens outside the
            // try, so a missing or non-numeric value throws out of this method and the
            // constructor.
            var daysToKeep = Int16.Parse(MyIni.Read("KeepCachedDuration", IniFile.IniTWAINClientSection));

            try
            {
                foreach (string iFolder in imageFolders)
                {
                    Logger.ClioLogger("Updating the cache in " + iFolder);
                    string[] files = Directory.GetFiles(iFolder);
                    foreach (string file in files)
                    {
                        FileInfo fi = new FileInfo(file);
                        // A file is kept while it was last accessed within daysToKeep days. For
                        // example, with 3 and a current time of noon, a file last accessed four
                        // days ago is deleted.
                        if (fi.LastAccessTime < DateTime.Now.AddDays(daysToKeep * -1))
                        {
                            fi.Delete();
                        }
                    }
                }
            }
            catch
            {
                Logger.ClioLogger("ERROR - Update cache failed.");
                MessageBox.Show("Could not update the Clio TWAIN cache because of an unknown error. Contact BRATAVEX Imaging customer support for assistance.");
            }

            var di = new DirectoryInfo(@"C:\ClioSensor"); //Clean up old sensor log files
            // The search pattern alone can also return files whose extension only begins with
            // "old", so the Where keeps exact ".old" matches.
            foreach (var file in di.GetFiles("*.old").Where(p => p.Extension == ".old").ToArray())
            {
                try
                {
                    if (file.CreationTime < (DateTime.Now.AddDays(-7)))
                    {
                        // The attributes are reset first because File.Delete refuses read-only
                        // files.
                        file.Attributes = FileAttributes.Normal;
                        File.Delete(file.FullName);
                    }
                }
                catch
                {
                    // ignored
                }
            }

            var log = Path.Combine(@"C:\ClioSensor", "ClioSensor.log");
            // The current log is rotated to .old only when no .old exists yet. It is then removed
            // by the seven-day rule on a later startup, which frees the name for the next
            // rotation.
            if (File.Exists(log) && !File.Exists(log + ".old"))
            {
                File.Move(log, log + ".old");
            }
        }

        /// <summary>
        /// Rebuilds the tray menu on every open, so image sources reported by TwainClient are
        /// always current.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Fetch image sources, then add additional menu items
            e.Cancel = false;
            twainClient.BuildContextMenu(notifyIcon.ContextMenuStrip);
            notifyIcon.ContextMenuStrip.Items.Add(twainClient.ToolStripMenuItemWithHandler("&Main Menu", showMainMenuItem_Click, Resources.menu_tb));
            notifyIcon.ContextMenuStrip.Items.Add(twainClient.ToolStripMenuItemWithHandler("&Client Settings", showSettingsItem_Click, Resources.settings_tb));
            notifyIcon.ContextMenuStrip.Items.Add(twainClient.ToolStripMenuItemWithHandler("&Filter Tuner", showTunerItem_Click, Resources.tuner_tb));
            notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            notifyIcon.ContextMenuStrip.Items.Add(twainClient.ToolStripMenuItemWithHandler("&Help/About", showHelpItem_Click, Resources.about_tb));
            notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            notifyIcon.ContextMenuStrip.Items.Add(twainClient.ToolStripMenuItemWithHandler("&Exit", exitItem_Click, Resources.close_tb));
        }

        /// <summary>
        /// Keeps a single settings window: it is created once and then only activated until its
        /// Closed handler clears the field.
        /// </summary>
        public void ShowSettingsForm()
        {
            if (settingsForm == null)
            {
                settingsForm = new SettingsForm();
                settingsForm.Closed += settingsForm_Closed;
                settingsForm.Show();
            }
            else
                settingsForm.Activate();
        }

        public void ShowDetailsForm()
        {
            if (detailsForm == null)
            {
                detailsForm = new DetailsForm();
                detailsForm.Closed += detailsForm_Closed;
                detailsForm.Show();
            }
            else
                detailsForm.Activate();
        }

        /// <summary>
        /// The main form lives in Globals rather than in this context, so both the static watcher
        /// handlers and the tray menu can reach it.
        /// </summary>
        public static void ShowMainForm()
        {
            if (Globals.mainForm == null)
            {
                Globals.mainForm = new MainForm();
                // Application.Run gives the main form its own message loop on an STA thread,
                // separate from the tray's loop.
                var thread = new Thread(() => { Application.Run(Globals.mainForm); }) { IsBackground = true }; // Main Form cannot run on the UI thread so we start it in the new thread
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            else
            {
                // The form already exists and has its own thread, so it is asked to show itself
                // again instead of being recreated.
                Globals.mainForm.showForm();
            }
        }

        private void showSettingsItem_Click(object sender, EventArgs e)
        {
            ShowSettingsForm();
        }

        private void showMainMenuItem_Click(object sender, EventArgs e)
        {
            ShowMainForm();
        }

        private void showTunerItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(@"C:/ClioSensor/Filter Tuner.exe");
        }

        private void showHelpItem_Click(object sender, EventArgs e)
        {
            ShowDetailsForm();
        }

        private void detailsForm_Closed(object sender, EventArgs e)
        {
            detailsForm = null;
        }

        private void settingsForm_Closed(object sender, EventArgs e)
        {
            settingsForm = null;
        }

        /// <summary>
        /// Builds the notify icon inside the components container, so Dispose releases it.
        /// </summary>
        private void InitializeContext()
        {
            components = new Container();
            notifyIcon = new NotifyIcon(components)
            {
                ContextMenuStrip = new ContextMenuStrip(),
                Icon = Resources.tray,
                Text = DefaultTooltip,
                Visible = true
            };

            notifyIcon.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            notifyIcon.DoubleClick += showMainMenuItem_Click;
            StartTransferWatchers();
        }

        private static void StartTransferWatchers()
        {
            WatchFile();
            WatchMemoryTransfer();
        }

        /// <summary>
        /// Configures the shared cache watcher for created .bmp files. Setting Path to a missing
        /// folder throws, which the error handlers rely on to keep retrying.
        /// </summary>
        private static void WatchFile()
        {
            m_Watcher.Path = @"C:\Clio TWAIN\CachedImages";
            m_Watcher.Filter = "*.bmp";
            m_Watcher.NotifyFilter = NotifyFilters.LastWrite
                                   | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            m_Watcher.Created += OnChanged;
            m_Watcher.Error += WatcherError;
            m_Watcher.EnableRaisingEvents = true;
        }

        private static void WatchMemoryTransfer()
        {
            memory_Watcher.Path = @"C:\Clio TWAIN";
            memory_Watcher.Filter = "*.pass";
            memory_Watcher.NotifyFilter = NotifyFilters.LastWrite
                                          | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            memory_Watcher.Created += OnPassFileDetected;
            memory_Watcher.Error += WatcherErrorPass;
            memory_Watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Reports the failure, then replaces the broken watcher with a fresh one. WatchFile
        /// re-attaches the handlers and re-enables events, and is retried every five seconds until
        /// the folder can be watched again.
        /// </summary>
        private static void WatcherError(object source, ErrorEventArgs e)
        {
            var ex = e.GetException(); // Show that an error has been detected.
            // MessageBox.Show blocks this handler until the user dismisses it, so recovery starts
            // only after that.
            MessageBox.Show("A FileSystemWatcher error has occurred: " + ex.Message);


            m_Watcher.Dispose();
            m_Watcher = new FileSystemWatcher();
            while (!m_Watcher.EnableRaisingEvents)
            {
                try
                {
                    WatchFile();
                }
                catch
                {
                    Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Same recovery as WatcherError, but for the .pass watcher in the base folder.
        /// </summary>
        private static void WatcherErrorPass(object source, ErrorEventArgs e)
        {
            var ex = e.GetException(); // Show that an error has been detected.
            MessageBox.Show("A FileSystemWatcher error has occurred: " + ex.Message);

            memory_Watcher.Dispose();
            memory_Watcher = new FileSystemWatcher();
            while (!memory_Watcher.EnableRaisingEvents)
            {
                try
                {
                    WatchMemoryTransfer();
                }
                catch
                {
                    Thread.Sleep(5000);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
        }

        private void exitItem_Click(object sender, EventArgs e)
        {
            ExitThread();
        }

        /// <summary>
        /// Closing each open form raises its Closed handler, which clears the field. Hiding the
        /// icon before the base exits stops a stale icon from remaining in the tray.
        /// </summary>
        protected override void ExitThreadCore()
        {
            if (settingsForm != null)
                settingsForm.Close(); // When settings form is closed it removes pointer

            if (detailsForm != null)
                detailsForm.Close(); // When details from is closed it removes pointer

            notifyIcon.Visible = false; // should remove lingering tray icon
            base.ExitThreadCore();
        }

        /// <summary>
        /// Runs every software-specific auto-advance routine in this fixed order after each
        /// detected image or pass file; the routines themselves decide whether to act.
        /// </summary>
        public static void AutoAdvanceSoftwareSpecificModes()
        {
            Logger.ClioLogger("Checking Software Specific Settings and Proceeding to Acquire if Enabled");
            EaglesoftSpecificMode.PattersonImagingAcquireNext();
            EaglesoftSpecificMode.Eaglesoft12AcquireNext();
            EaglesoftSpecificMode.Eaglesoft15AcquireNext();
            EaglesoftSpecificMode.Eaglesoft17AcquireNext();
            EaglesoftSpecificMode.Eaglesoft18AcquireNext();
            EaglesoftSpecificMode.Eaglesoft19AcquireNext();
            EaglesoftSpecificMode.Eaglesoft20AcquireNext();
            CarestreamSpecificMode.CSImagingAcquireNext();
            CustomMode.CustomModeAcquireNext();
            SidexisSpecificMode.SidexisXGAcquireNext();
            CDRSpecificMode.SchickCDRAcquireNext();
            Dexis9SpecificMode.dexis9AutoAdvance();
        }

        /// <summary>
        /// Static, so the static handlers can reach them. They are created at type load, configured
        /// by the Watch methods and replaced by the error handlers.
        /// </summary>
        private static FileSystemWatcher m_Watcher = new FileSystemWatcher();
        private static FileSystemWatcher memory_Watcher = new FileSystemWatcher();

        // Define the event handlers for cache file
        private static void OnChanged(object sender, FileSystemEventArgs e)
        {
            Logger.ClioLogger("File " + e.Name + " was added to the cache.");
            // Events are suspended while this file is handled, so further writes during the pause
            // and preview do not re-enter this handler.
            m_Watcher.EnableRaisingEvents = false;

            // Need to pause to not try to display before file is completely written
            Thread.Sleep(250);
            // Preview happens only when the stored value is exactly "true"; any other text,
            // including different capitalisation, skips it.
            if (MyIni.Read("PreviewEnabled", IniFile.IniTWAINClientSection) == "true")
            {
                ShowMainForm();  //ensure mainform is open
                // ShowMainForm starts the form on another thread, so the form may not be fully
                // created when this call is made.
                Globals.mainForm.updatePreviewImage(e);
            }

            m_Watcher.EnableRaisingEvents = true;
            AutoAdvanceSoftwareSpecificModes();
        }

        // Define the event handlers for pass file
        private static void OnPassFileDetected(object sender, FileSystemEventArgs e)
        {
            Logger.ClioLogger("Pass file detected");
            // Need to pause to not try to display before file is completely written
            Thread.Sleep(250);

            memory_Watcher.EnableRaisingEvents = false;
            // Deletes transfer.pass by its fixed name, whatever the name of the .pass file that
            // raised the event.
            DeletePassFile();
            memory_Watcher.EnableRaisingEvents = true;
            AutoAdvanceSoftwareSpecificModes();
        }
    }
}
