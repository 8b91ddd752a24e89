using System;
using System.Windows.Forms;

namespace WindowsFormsApplication2
{
    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The main windows end the program with Application.Exit from within the login's
            // ShowDialog; Mono ends only that dialog's loop, so the program ends once no window is left.
            Application.Idle += delegate { if (Application.OpenForms.Count == 0) Environment.Exit(0); };
            Application.Run(new login());
            
            
        }
    }
}
