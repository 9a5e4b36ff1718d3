using System;
using System.Windows.Forms;

namespace TWAINClient
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new CustomApplicationContext());
        }
    }
}
