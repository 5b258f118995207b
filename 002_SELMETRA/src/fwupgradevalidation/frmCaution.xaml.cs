/*
 * Shows a caution dialog whose OK button stays disabled until the acknowledgement checkbox is
 * ticked. Cancel sets the shared static UpgradeCancel flag and closes; OK only closes and leaves
 * that flag as it was.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SELMETRA.Cyretro;
using SELMETRA.FWCS;

namespace fwupgradevalidation
{
    public partial class frmCaution : Window
    {
        public frmCaution()
        {
            InitializeComponent();
            // OK starts disabled, so it can only be used after the checkbox is ticked.
            btnOk.IsEnabled = false;
            chkIUndertand.IsChecked = false;
        }

        private void chkIUndertand_Checked(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = true;
        }

        private void chkIUndertand_Unchecked(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = false;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user drag the window from any point; an exception from DragMove is
                // ignored.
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
            // The flag is set before Close, so it is already in place when the dialog has closed.
            MivatecConstants.UpgradeCancel = true;
            Close();
        }
    }
}
