/*
 * Shows a text box sized to the whole window, which the keyboard cannot edit because every key
 * press is marked handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// Interaction logic for Statistics_form.xaml
    /// </summary>
    public partial class Statistics : Window
    {
        public Statistics()
        {
            InitializeComponent();
        }

        private void NoWriting(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sizes the text box to the window once, when the window loads.
            textBox1.Width = this.Width;
            textBox1.Height = this.Height;
        }
    }
}
