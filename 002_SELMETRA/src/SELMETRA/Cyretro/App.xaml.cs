using System.Windows;

namespace SELMETRA.Cyretro
{
    /// <summary>
    /// The program's start: opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
