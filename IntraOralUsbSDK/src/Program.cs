using System;
using System.Windows.Forms;

namespace IntraOralUsbSDK
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Launcher());
        }
    }
}
