/*
 * Builds a sequence of phonems, each with an optional time, and asks the automaton of the owning
 * MainWindow whether the sequence is valid. Three parallel lists hold the phonem, its time as text
 * and the display string, and they stay equal in length and index. bugList wraps the display
 * strings for the list box, which is rebound after every change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// Interaction logic for Check_expression_form.xaml
    /// </summary>
    public partial class Check_expression_form : Window
    {
        List<String> phonems = new List<string>();
        List<String> times = new List<string>();
        List<String> transitions = new List<string>();
        List<BuggyListBox> bugList = new List<BuggyListBox>();
        int n;

        public Check_expression_form()
        {
            n = 0;
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            phonems.Add(phonemText.Text);
            // An empty or "0" time is stored as "-1", so the display line then reads, for example,
            // "ba for -1 ms".
            if (timeText.Text != "" && timeText.Text != "0" )
            {
                times.Add(timeText.Text);
            }
            else
            {
                times.Add("-1");
            }
            transitions.Add(phonems[phonems.Count - 1] + " for " + times[times.Count - 1] + " ms");
            bugList.Add(new BuggyListBox(transitions[transitions.Count - 1], n++));
            // The same List instance is assigned again, so clearing ItemsSource first makes the
            // list box reread it.
            transitionsList.ItemsSource = null;
            transitionsList.ItemsSource = bugList;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            MainWindow fm = this.Owner as MainWindow;
            Automaton auto = fm.ReturnAutomaton();
            // Passes the phonem and time lists in the order the entries were added.
            if (auto.Check_Expression(phonems, times))
            {
                MessageBox.Show("The expression is valid", "Valid expression", MessageBoxButton.OK, MessageBoxImage.Asterisk);

            }
            else
            {
                MessageBox.Show("The expression is not valid", "Invalid expression", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Delete_List(object sender, KeyEventArgs e)
        {
            // Removes entries at the selected index from all three lists together, then rebuilds
            // the wrappers and selects the first row.
            if (e.Key == Key.Delete)
            {
                for (int i = 0; i < transitionsList.SelectedItems.Count; i++)
                {
                    phonems.RemoveAt(transitionsList.SelectedIndex);
                    times.RemoveAt(transitionsList.SelectedIndex);
                    transitions.RemoveAt(transitionsList.SelectedIndex);
                }
                bugList.Clear();
                for (int i = 0; i < transitions.Count; i++)
                {
                    bugList.Add(new BuggyListBox(transitions[i], n++));
                }
                transitionsList.ItemsSource = null;
                transitionsList.ItemsSource = bugList;
                transitionsList.SelectedIndex = 0;
            }
        }

        private void NumOnly(object sender, KeyEventArgs e)
        {
            // Key names such as D5 or NumPad3 contain a digit and pass; a key such as A has none
            // and is suppressed.
            if(!Regex.IsMatch(e.Key.ToString(), @"\d+"))
                e.Handled = true;
        }
    }

    /// <summary>
    /// Wraps a display string so the list box shows it through ToString; the index is stored beside
    /// it.
    /// </summary>
    public class BuggyListBox
    {
        string text;
        int index;

        public BuggyListBox(String text, int index)
        {
            this.text = text;
            this.index = index;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
