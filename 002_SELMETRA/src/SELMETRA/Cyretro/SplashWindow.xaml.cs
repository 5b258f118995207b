using System.Windows;

namespace SELMETRA.Cyretro
{
    /// <summary>
    /// Shown while the PC adapters are enumerated at start; MainWindow closes it.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
