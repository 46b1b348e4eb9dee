using System;
using System.Windows.Forms;

namespace SMTPTool
 {
  static class Program
   {
    [STAThread]
    static void Main()
     {
      Application.Run(new Form1());
     } // Main ende
   } // Class ende
 } // Namespace ende
