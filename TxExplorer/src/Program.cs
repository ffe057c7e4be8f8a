using System;
using System.Windows.Forms;

namespace TxExplorer
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded COM apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainExplorer());
        }
    }
}
