/*
 * Generates a random automaton from ranges the user enters: counts of states, start states, end
 * states and transitions, plus an alphabet of distinct random phonems. It passes these to the
 * owning MainWindow and then asks the main window to check the result. Check_For_Errors must pass
 * before any value is drawn, because the draws parse the same text boxes. Time bounds are passed
 * only when the timed box is checked, and Check and Uncheck enable or disable those inputs. A
 * static flag marks the window as open from construction until unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// Interaction logic for Random_automaton.xaml
    /// </summary>
    public partial class Random_automaton : Window
    {
        MainWindow fm;
        System.Random rand;
        public static bool iExist = false;

        public Random_automaton()
        {
            rand = new System.Random();
            InitializeComponent();
            iExist = true;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (!Check_For_Errors())
                return;
            fm = this.Owner as MainWindow;
            // rand.Next excludes its upper bound, so each count runs from min to max minus one, or
            // equals min when both are the same; states 3 to 6 give 3, 4 or 5.
            uint auto_states = (uint)rand.Next(int.Parse(statesMin.Text), int.Parse(statesMax.Text));
            uint start_states = (uint)rand.Next(int.Parse(startMin.Text), int.Parse(startMax.Text));
            uint end_states = (uint)rand.Next(int.Parse(endMin.Text), int.Parse(endMax.Text));
            uint transitions = (uint)rand.Next(int.Parse(transMin.Text), int.Parse(transMax.Text));
            string[] chars = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
            List<String> letters = new List<String>();
            int len = rand.Next(int.Parse(minLetters.Text), int.Parse(maxLetters.Text));
            int alphabet = rand.Next(int.Parse(minAlphabet.Text), int.Parse(maxAlphabet.Text));
            // The phonems that the 25 letters drawn from can make, at the drawn length or, when it varies, at every length it is drawn from
            int shortest = lettersCheck.IsChecked.Value ? int.Parse(minLetters.Text) : len;
            // Because the upper bound is excluded, the longest length is max minus one, but never
            // below min; letters 2 to 4 allow lengths 2 and 3, so 625 + 15625 = 16250 phonems.
            int longest = lettersCheck.IsChecked.Value ? Math.Max(shortest, int.Parse(maxLetters.Text) - 1) : len;
            double possible_phonems = 0;
            for (int l = shortest; l <= longest; l++)
                possible_phonems += Math.Pow(25, l);
            // Without this check, the loops below could fail to collect enough distinct phonems
            // and would never end.
            if (alphabet > possible_phonems)
            {
                MessageBox.Show("Error! The alphabet is larger than the phonems of that many letters", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (lettersCheck.IsChecked.Value == false)
            {
                // Fixed length: every phonem has the single drawn length len, and drawing repeats
                // until there are alphabet distinct ones.
                while (letters.Count < alphabet)
                {
                    String phonem = "";
                    while (phonem.Length < len)
                    {
                        // rand.Next(0, 25) yields 0 to 24, so only the first 25 entries of chars
                        // are used.
                        phonem += chars[rand.Next(0, 25)];
                    }
                    // Find returns null when no equal string is present, so a repeated phonem is
                    // dropped and drawn again.
                    if (letters.Find(x => x == phonem) == null)
                    {
                        letters.Add(phonem);
                    }
                }
            }
            else
            {
                while (letters.Count < alphabet)
                {
                    String phonem = "";
                    // Varying length: a new length is drawn for every phonem, within the same
                    // bounds as above.
                    len = rand.Next(int.Parse(minLetters.Text), int.Parse(maxLetters.Text));
                    while (phonem.Length < len)
                    {
                        phonem += chars[rand.Next(0, 25)];
                    }
                    if (letters.Find(x => x == phonem) == null)
                    {
                        letters.Add(phonem);
                    }
                }
            }
            if (checkTimed.IsChecked.Value == true)
            {
                // The time bounds are parsed as double here, although they were validated as
                // integers.
                fm.Add_Random_Automaton(auto_states, start_states, end_states, transitions, letters, double.Parse(timeMin.Text), double.Parse(timeMax.Text));
            }
            else
            {
                fm.Add_Random_Automaton(auto_states, start_states, end_states, transitions, letters);
            }
            // Runs after the automaton has been added, so the main window checks the new
            // automaton.
            fm.CheckAutomaton();
        }

        private void Uncheck(object sender, RoutedEventArgs e)
        {
            timeMin.IsEnabled = false;
            timeMax.IsEnabled = false;
        }

        private void Check(object sender, RoutedEventArgs e)
        {
            timeMin.IsEnabled = true;
            timeMax.IsEnabled = true;
        }

        private bool Check_For_Errors()
        {
            // The time fields are required only when timed generation is checked. The first rule
            // that fails shows its message and stops the remaining checks.
            if (new[] { statesMin, statesMax, startMin, startMax, endMin, endMax, transMin, transMax, minAlphabet, maxAlphabet, minLetters, maxLetters }.Any(x => !int.TryParse(x.Text, out _))
                || (checkTimed.IsChecked.Value && new[] { timeMin, timeMax }.Any(x => !int.TryParse(x.Text, out _))))
            {
                MessageBox.Show("Error! Every number must be filled in", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(statesMin.Text) > int.Parse(statesMax.Text))
            {
                MessageBox.Show("Error! Min states are more than max states", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(startMin.Text) > int.Parse(startMax.Text))
            {
                MessageBox.Show("Error! Min start states are more than max start states", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(endMin.Text) > int.Parse(endMax.Text))
            {
                MessageBox.Show("Error! Min end states are more than max end states", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(transMin.Text) > int.Parse(transMax.Text))
            {
                MessageBox.Show("Error! Min transitions are more than max transitions", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(minAlphabet.Text) > int.Parse(maxAlphabet.Text))
            {
                MessageBox.Show("Error! Min alphabet is larger than max alphabet", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(minLetters.Text) > int.Parse(maxLetters.Text))
            {
                MessageBox.Show("Error! Min letters is larger than max letters", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(startMax.Text) > int.Parse(statesMax.Text))
            {
                MessageBox.Show("Error! Max start states larger than states", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(endMax.Text) > int.Parse(statesMax.Text))
            {
                MessageBox.Show("Error! Max end states larger than states", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }

        private void KeyDown_text(object sender, KeyEventArgs e)
        {
            // Only top-row and keypad digits get through; every other key is suppressed.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) == false && (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) == false)
            {
                e.Handled = true;
            }
        }

        private void FormUnload(object sender, RoutedEventArgs e)
        {
            iExist = false;
        }
    }
}
