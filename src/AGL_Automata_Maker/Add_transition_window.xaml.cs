/*
 * Lets the user enter one transition between two named states, with a letter and an optional
 * duration, and passes it to the owning MainWindow through AddTransition. A static flag records
 * that a window of this kind is open; the constructor sets it and the unload handler clears it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// Interaction logic for Add_transition_window.xaml
    /// </summary>
    public partial class Add_transition_window : Window
    {
        MainWindow fm;
        /// <summary>
        /// True from construction until Unload_Form runs; because it is static, every instance
        /// shares it.
        /// </summary>
        public static bool iExist = false;

        public Add_transition_window()
        {
            iExist = true;
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckTextBoxes())
                return;
            fm = this.Owner as MainWindow;
            int time;
            // An empty or non-numeric time leaves time at 0, so the untimed Transition constructor
            // is used; "250" sends the timed one 250.0.
            int.TryParse(time_text.Text, out time);
            if(time>0)
                fm.AddTransition(new Transition(first_state_text.Text, second_state_text.Text, letter_text.Text,double.Parse(time_text.Text)));
            else
                fm.AddTransition(new Transition(first_state_text.Text, second_state_text.Text, letter_text.Text));
        }

        private bool CheckTextBoxes()
        {
            if (first_state_text.Text == "" || second_state_text.Text == "")
            {
                MessageBox.Show("Please write name for both the first and the second state", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }

        private void Unload_Form(object sender, RoutedEventArgs e)
        {
            iExist = false;
        }

        private void KeyDNumOnly(object sender, KeyEventArgs e)
        {
            // Suppresses every key except the top-row digits and the keypad digits, so only digits
            // can be typed.
            if((e.Key >= Key.D0 && e.Key <= Key.D9) == false && (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) == false)
            {
                e.Handled = true;
            }
        }
    }
}
