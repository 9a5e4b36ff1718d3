using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TWAINClient;
using TWAINClient.Source;
using Xunit;

// The tests share the current folder and the context's static watchers.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class TWAINClientTests
    {
        private const string Settings = @"C:\ClioSensor\ClioSensor.ini";
        private static readonly string LogFile = Path.Combine(@"C:\ClioSensor", "ClioSensor.log");
        private static readonly string[] CacheFolders = { @"C:\Clio TWAIN", @"C:\Clio TWAIN\CachedImages", @"C:\Clio TWAIN\CachedImages\Processed" };

        // Makes a new working folder laid out as the program's current folder, as for a new start of
        // the program: the static watchers of an earlier test stop, so that the next context
        // starts them in this folder.
        private static void Enter(string settings)
        {
            foreach (var watcher in new[] { "m_Watcher", "memory_Watcher" })
                Watcher(watcher).EnableRaisingEvents = false;
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            foreach (var folder in CacheFolders.Concat(new[] { @"C:\ClioSensor" }))
                Directory.CreateDirectory(folder);
            File.WriteAllText(Settings, "[TWAINClient]\n" + settings);
        }

        private static FileSystemWatcher Watcher(string name)
        {
            return (FileSystemWatcher)typeof(CustomApplicationContext).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        private static CustomApplicationContext Start(string settings)
        {
            Enter("KeepCachedDuration=30\n" + settings);
            return new CustomApplicationContext();
        }

        private static string Lay(string folder, string name, int daysOld)
        {
            var file = Path.Combine(folder, name);
            File.WriteAllText(file, name);
            File.SetLastWriteTime(file, DateTime.Now.AddDays(-daysOld));
            File.SetLastAccessTime(file, DateTime.Now.AddDays(-daysOld));
            return file;
        }

        private static string[] ModeLines()
        {
            return File.ReadAllLines(LogFile).Select(line => line.Substring(24)).Where(line => line.Contains(" mode: ")).ToArray();
        }

        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        [Fact]
        public void StartCleansTheCacheAndTheLogs()
        {
            Enter("KeepCachedDuration=30\n");
            var old = CacheFolders.Select(folder => Lay(folder, "old.dat", 31)).ToArray();
            var recent = CacheFolders.Select(folder => Lay(folder, "recent.dat", 29)).ToArray();
            var oldLogs = new[] { Lay(@"C:\ClioSensor", "ClioSensor.log.old", 8), Lay(@"C:\ClioSensor", "sensor.old", 8) };
            var older = Lay(@"C:\ClioSensor", "sensor.older", 8);
            File.WriteAllText(LogFile, "earlier session\n");
            var marker = Lay(@"C:\Clio TWAIN", "transfer.pass", 0);

            new CustomApplicationContext();

            Assert.All(old.Concat(new[] { oldLogs[1], marker }), file => Assert.False(File.Exists(file), file));
            Assert.All(recent.Concat(new[] { older }), file => Assert.True(File.Exists(file), file));
            Assert.StartsWith("earlier session", File.ReadAllText(oldLogs[0]));
        }

        [Fact]
        public void StartWithoutKeepCachedDurationThrows()
        {
            Enter("PreviewEnabled=false\n");
            Assert.Throws<FormatException>(() => new CustomApplicationContext());
        }

        [Fact]
        public void TrayMenuListsTheSourcesThenTheFixedItemsOnce()
        {
            var source = Path.Combine("twain_32", "Vendor");
            var context = Start("");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "Scanner.ds"), "");
            var notifyIcon = (NotifyIcon)typeof(CustomApplicationContext).GetField("notifyIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(context);

            for (int i = 0; i < 2; i++)
            {
                notifyIcon.ContextMenuStrip.Show(new Point(0, 0));
                notifyIcon.ContextMenuStrip.Close();
            }

            Assert.Equal(new[] { "Scanner", "&Main Menu", "&Client Settings", "&Filter Tuner", "-", "&Help/About", "-", "&Exit" },
                notifyIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(item => item is ToolStripSeparator ? "-" : item.Text));
        }

        [Fact]
        public void NewCachedImageReachesThePreview()
        {
            Start("PreviewEnabled=true\n");
            using (var image = new Bitmap(7, 5))
                image.Save(Path.Combine(@"C:\Clio TWAIN\CachedImages", "scan.bmp"), ImageFormat.Bmp);

            WaitFor(() => Globals.mainForm != null && Globals.mainForm.Visible
                && ((PictureBox)Globals.mainForm.Controls["previewPictureBox"]).Image?.Size == new Size(7, 5));
            Assert.Equal(ApartmentState.STA, Globals.mainForm.Invoke(new Func<ApartmentState>(() => Thread.CurrentThread.GetApartmentState())));
        }

        [Fact]
        public void TransferMarkerIsDeletedAndTheChosenModeRuns()
        {
            Start("SoftwareMode=SidexisXG\n");
            var failed = Watcher("memory_Watcher");
            var disposed = false;
            failed.Disposed += delegate { disposed = true; };
            var error = Task.Run(() => typeof(CustomApplicationContext).GetMethod("WatcherErrorPass", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { failed, new ErrorEventArgs(new IOException()) }));
            WaitFor(() =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(form => form.Text == "").ToArray())
                    box.BeginInvoke(new Action(box.Close));
                return error.IsCompleted;
            });
            Assert.True(disposed);
            var marker = Lay(@"C:\Clio TWAIN", "transfer.pass", 0);

            WaitFor(() => !File.Exists(marker) && ModeLines().Contains("SidexisXG mode: SIDEXIS XG is not running"));
        }

        [Fact]
        public void OnlyTheModeThatSoftwareModeNamesActs()
        {
            Enter("SoftwareMode=Eaglesoft17\n");
            CustomApplicationContext.AutoAdvanceSoftwareSpecificModes();
            Assert.Equal(new[] { "Eaglesoft17 mode: Eaglesoft is not running" }, ModeLines());

            Enter("SoftwareMode=Custom\nCustomModeWindowTitle=Imaging Suite\n");
            CustomApplicationContext.AutoAdvanceSoftwareSpecificModes();
            Assert.Equal(new[] { "Custom mode: Imaging Suite is not running" }, ModeLines());

            Enter("SoftwareMode=\n");
            CustomApplicationContext.AutoAdvanceSoftwareSpecificModes();
            Assert.Empty(ModeLines());
        }

        [Fact]
        public void SettingsFormSavesWhatIniFileReadsBack()
        {
            Enter("KeepCachedDuration=30\nPreviewEnabled=false\n");
            using (var form = new SettingsForm())
            {
                form.Show();
                ((NumericUpDown)form.Controls["keepCachedDuration"]).Value = 12;
                ((CheckBox)form.Controls["previewEnabled"]).Checked = true;
                ((ComboBox)form.Controls["softwareMode"]).SelectedItem = "Custom";
                form.Controls["customModeWindowTitle"].Text = "Imaging Suite";
                form.Controls["acquireNextKeys"].Text = "{F5}";
                ((Button)form.Controls["saveButton"]).PerformClick();
            }

            var settings = new IniFile(Settings);
            Assert.Equal(new[] { "12", "true", "Custom", "Imaging Suite", "{F5}" },
                new[] { "KeepCachedDuration", "PreviewEnabled", "SoftwareMode", "CustomModeWindowTitle", "AcquireNextKeys" }
                    .Select(key => settings.Read(key, IniFile.IniTWAINClientSection)));
        }

        [Fact]
        public void IniFileReadsAndWritesKeysOfItsSection()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var ini = new IniFile(path);
            Assert.Equal("", ini.Read("Key", "A"));

            File.WriteAllText(path, "[A]\n Key = one \n[B]\nKey=two\n");
            Assert.Equal(new[] { "one", "", "" }, new[] { ini.Read("key", "a"), ini.Read("Other", "A"), ini.Read("Key", "C") });

            ini.Write("Key", "three", "A");
            ini.Write("New", "four", "A");
            ini.Write("Key", "five", "C");
            Assert.Equal(new[] { "[A]", "Key=three", "New=four", "[B]", "Key=two", "[C]", "Key=five" }, File.ReadAllLines(path));
        }
    }
}
