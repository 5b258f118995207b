using System;
using System.Windows;
using System.Windows.Input;
using SELMETRA.FWCS;

namespace fwupgradevalidation
{
    /// <summary>
    /// First firmware-update dialog: shows the package's model, version and release notes.
    /// </summary>
    public partial class FirmwareUpdateIntro : Window
    {
        public FirmwareUpdateIntro()
        {
            InitializeComponent();
        }

        public void FWVersion(string version, string model, bool hasReleaseNotes)
        {
            txtModel.Text = "Firmware update for " + model;
            txtVersion.Text = "New firmware version: " + version;
            txtReleaseNotes.Visibility = hasReleaseNotes ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ReleaseNote(string text)
        {
            txtReleaseNotes.Text = text;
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

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MivatecConstants.UpgradeCancel = true;
            Close();
        }
    }
}
