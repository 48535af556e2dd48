/*
 * Enables visual styles and GDI text rendering, then runs FormAutoUpdate on the STA thread until
 * the form closes.
 */
using System;
using System.Windows.Forms;


namespace XKAutoUpdate_C
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormAutoUpdate());
        }
    }
}
