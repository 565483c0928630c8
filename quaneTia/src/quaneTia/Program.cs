using System;
using System.IO;
using System.Windows.Forms;

namespace quaneTia {
    static class Program {
        /// <summary>
        /// Opens the configurator on the settings file named on the command line, else on the
        /// settings.json beside the program.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json");
            Application.EnableVisualStyles();
            Application.Run(new frmServiceConfigurator(path));
        }
    }
}
