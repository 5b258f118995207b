using System.Windows;

namespace SELMETRA.Cyretro
{
    /// <summary>
    /// The program's start: opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
