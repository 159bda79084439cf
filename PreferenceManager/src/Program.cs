using System;
using System.Windows.Forms;

namespace PreferenceManager
{
    static class Program
    {
        /// <summary>
        /// The first argument, when given, is a .pmc file opened with the program.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            frmMain mainForm = new frmMain();
            if (args.Length > 0)
            {
                mainForm.SetOpenedFile(args[0]);
            }
            Application.Run(mainForm);
        }
    }
}
