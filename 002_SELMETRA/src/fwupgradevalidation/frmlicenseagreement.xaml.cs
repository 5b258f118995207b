/*
 * Runs the license step of the firmware upgrade. OK is enabled only while the acceptance box is
 * checked, and Cancel records the refusal in the shared MivatecConstants.UpgradeCancel flag before
 * closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using SELMETRA.FWCS;
namespace fwupgradevalidation
{
    /// <summary>
    /// Interaction logic for frmLicenseAgreement.xaml
    /// </summary>
    public partial class frmLicenseAgreement : Window
    {
        public frmLicenseAgreement()
        {
            this.InitializeComponent();

            // Starts unaccepted, so the user must tick the box before OK becomes available.
            chkAcceptAgreement.IsChecked = false;
            btnOk.IsEnabled = false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK leaves UpgradeCancel untouched, so only Cancel marks the upgrade as refused.
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MivatecConstants.UpgradeCancel = true;
            this.Close();
        }

        private void chkAcceptAgreement_Checked(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = true;
        }

        private void chkAcceptAgreement_Unchecked(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = false;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is already released, so that error is
                // ignored.
                this.DragMove();
            }
            catch (Exception) { }
        }
    }
}
