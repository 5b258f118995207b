using System;
using System.Windows;
using System.Windows.Input;
using SELMETRA.FWCS;

namespace fwupgradevalidation
{
    /// <summary>
    /// A warning before a module's main firmware is updated: OK goes on, Cancel stops the update.
    /// </summary>
    public partial class frmwarning : Window
    {
        public frmwarning()
        {
            InitializeComponent();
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
