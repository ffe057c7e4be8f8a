using System;
using System.Windows.Forms;

namespace TxExplorerLuxus
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      // Must run before the first form is created, or it has no effect.
      Application.EnableVisualStyles();
      Application.Run(new MainExLuxus());
    }
  }
}
