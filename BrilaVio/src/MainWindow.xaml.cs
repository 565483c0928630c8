/*
 * Code-behind for the main WPF window; the constructor only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrilaVio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
