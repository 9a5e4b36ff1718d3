using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TWAINClient.Source
{
    /// <summary>
    /// Lists the installed TWAIN data sources in the tray menu and builds its items.
    /// </summary>
    public class TwainClient
    {
        private readonly NotifyIcon notifyIcon;

        public TwainClient(NotifyIcon notifyIcon)
        {
            this.notifyIcon = notifyIcon;
        }

        /// <summary>
        /// Refills the menu from the start with one item per *.ds file under twain_32 in the
        /// Windows folder.
        /// </summary>
        public void BuildContextMenu(ContextMenuStrip contextMenuStrip)
        {
            contextMenuStrip.Items.Clear();
            var twainFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "twain_32");
            if (!Directory.Exists(twainFolder))
                return;

            foreach (var dataSource in Directory.GetFiles(twainFolder, "*.ds", SearchOption.AllDirectories))
            {
                var name = Path.GetFileNameWithoutExtension(dataSource);
                contextMenuStrip.Items.Add(ToolStripMenuItemWithHandler(name,
                    (sender, e) => notifyIcon.ShowBalloonTip(5000, name, dataSource, ToolTipIcon.Info), null));
            }
        }

        public ToolStripMenuItem ToolStripMenuItemWithHandler(string displayText, EventHandler eventHandler, Image image)
        {
            return new ToolStripMenuItem(displayText, image, eventHandler);
        }
    }
}
