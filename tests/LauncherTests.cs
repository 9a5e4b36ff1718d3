using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IntraOralUsbSDK;
using Xunit;

namespace Tests
{
    public unsafe class LauncherTests
    {
        private static bool SdkLoaded()
        {
            return File.ReadAllText("/proc/self/maps").Contains("IO_XRayUSB_MD_VC80.dll");
        }

        // Clicks a launcher button, runs whileOpen once that many SDK dialogs show, then closes
        // the windows that it opened, so the click returns.
        private static void Click(string button, int dialogs, Action<Form1[]> whileOpen)
        {
            using (var launcher = new Launcher())
            {
                launcher.Show();
                var before = Application.OpenForms.Cast<Form>().ToArray();
                var user = Task.Run(() =>
                {
                    try
                    {
                        Form1[] open = null;
                        for (int i = 0; i < 100 && (open == null || open.Length < dialogs || !open.All(d => d.Visible)); i++)
                        {
                            Thread.Sleep(100);
                            open = Application.OpenForms.OfType<Form1>().OrderBy(d => d.Text).ToArray();
                        }
                        Assert.Equal(dialogs, open.Length);
                        whileOpen(open);
                    }
                    finally
                    {
                        // Mono's X11 driver now and then drops a close, so it is asked again.
                        for (int i = 0; i < 50 && Application.OpenForms.Cast<Form>().Except(before).Any(f => f.Visible); i++)
                        {
                            foreach (var form in Application.OpenForms.Cast<Form>().Except(before).Where(f => f.Visible).ToArray())
                                form.BeginInvoke(new Action(form.Close));
                            Thread.Sleep(200);
                        }
                    }
                });
                ((Button)launcher.Controls[button]).PerformClick();
                user.Wait();
            }
            Assert.True(Module1.hLib == null);
            Assert.False(SdkLoaded());
        }

        [Fact]
        public void MonoThreadTestShowsTheDialogWhileTheLibraryIsLoaded()
        {
            Form1 dialog = null;
            Click("button1", 1, open =>
            {
                dialog = open[0];
                Assert.True(open[0].Visible && open[0].Modal);
                Assert.True(Module1.hLib != null && SdkLoaded());
            });
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void MultiThreadTestShowsTwoDialogsTheSecondOffset()
        {
            Click("button2", 2, open =>
            {
                Assert.EndsWith("Thread 1", open[0].Text);
                Assert.Equal(open[0].Location + new System.Drawing.Size(200, 200), open[1].Location);
                Assert.True(Module1.hLib != null && SdkLoaded());
            });
        }
    }
}
