using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SELMETRA.FWCS;

namespace SELMETRA.Cyretro
{
    /// <summary>
    /// Shows the program's version and the PC adapter's firmware and radio versions, which
    /// MainWindow sets before ShowDialog.
    /// </summary>
    public partial class About : Window
    {
        public string FirmwareVersion { get; set; }
        public string RadioVersion { get; set; }

        public About()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtSoftwareVersion.Text = "Software Version: " + MivatecConstants.VERSION;
            txtFirmwareVersion.Text = "PC Adapter Firmware Version: " + FirmwareVersion;
            txtRadioVersion.Text = "PC Adapter Radio Version: " + RadioVersion;
            try
            {
                imgAbout.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"images\about.png"));
            }
            catch (Exception)
            {
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
