/*
 * Shows a movable message dialog whose OK button returns true and whose Close and Cancel buttons
 * return false to the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoMizer
{
    /// <summary>
    /// Interaction logic for wndDelResolution.xaml
    /// </summary>
    public partial class wndDelResolution : Window
    {
        public wndDelResolution(string msg)
        {
            this.InitializeComponent();

            // A null message leaves the text already set on txtMessage.
            if (msg != null) {
                this.txtMessage.Text = msg;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog; for a window opened
            // otherwise it throws, and the catch just closes the window.
            try {
                this.DialogResult = false;
            }
            catch {
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try {
                this.DialogResult = false;
            }
            catch {
                this.Close();
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try {
                DialogResult = true;
            }
            catch {
                this.Close();
            }
        }
    }
}
