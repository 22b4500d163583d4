using System.Windows;
using MELDARIA.LANVEMEX.Command;

namespace MELDARIA.D2000GUI
{
    /// <summary>
    /// The start: shows MainWindow and hands a project file given on the command line to it.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow wnd = new MainWindow();
            this.MainWindow = wnd;
            wnd.Show();
            if (e.Args.Length > 0)
            {
                LANVEMEXAppCommands.FileOpenAtStartup.Execute(e.Args[0], wnd);
            }
        }
    }
}
