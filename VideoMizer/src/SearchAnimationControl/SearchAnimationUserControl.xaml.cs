using System.Windows.Controls;

namespace SearchAnimationControl
{
    /// <summary>
    /// Interaction logic for SearchAnimationUserControl.xaml
    /// </summary>
    public partial class SearchAnimationUserControl : UserControl {
        public SearchAnimationUserControl() {
            // Loads the XAML layout, creating SearchImage inside GridSearching.
            InitializeComponent();
        }
    }
}
