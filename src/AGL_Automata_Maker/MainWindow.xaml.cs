/*
 * Keeps one Automaton, lets the user edit it through buttons and through the Delete key on four
 * list boxes, and refreshes those lists after every change. File dialogs load and save the
 * automaton as XML and choose experiment sets for statistics. The transition, random-automaton and
 * training-set windows open with this window as owner, and only while their iExist flag is false.
 * Public methods give other code the automaton, a random walk through it, a validity check and
 * ways to add transitions or replace the automaton with a random one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml. Holds the automaton and opens every other window
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Open replaces this reference with a new object, so a reference taken earlier from
        /// ReturnAutomaton no longer reflects the shown automaton.
        /// </summary>
        Automaton automaton = new Automaton();
        // Bound of the creations tried by the random automaton creator until a valid automaton is found
        const int random_creation_bound = 100;

        /// <summary>
        /// Bound of the random walks tried when checking that the automaton halts
        /// </summary>
        public int upper_halting_bound_for_check = 100;

        /// <summary>
        /// Bound of the random walks tried for each stimulus of a training set
        /// </summary>
        public int training_stimulus_bound = 100;

        public MainWindow()
        {
            InitializeComponent();
            // The list boxes exist only after InitializeComponent, so the first refresh has to
            // come after it.
            Refresh_Lists();
        }

        /// <summary>
        /// Returns the automaton shown in the main window
        /// </summary>
        /// <returns></returns>
        public Automaton ReturnAutomaton()
        {
            return automaton;
        }

        /// <summary>
        /// Adds a transition to the automaton: a timed one when its time is positive, else an untimed one
        /// </summary>
        /// <param name="trans"></param>
        public void AddTransition(Transition trans)
        {
            // Only a strictly positive time keeps the transition timed; a time of 0 or -1 goes
            // through the three-argument overload, so 0 ms is added as untimed.
            if (trans.time > 0)
                automaton.Add_Transition(trans);
            else
                automaton.Add_Transition(trans.first_state, trans.second_state, trans.letter);
            Refresh_Lists();
        }

        /// <summary>
        /// Replaces the automaton by a random timed one
        /// </summary>
        public void Add_Random_Automaton(uint states, uint start_states, uint end_states, uint transitions, List<string> alphabet, double minTime, double maxTime)
        {
            // The constant random_creation_bound of 100 is passed as the last argument to bound
            // the attempts at creating a valid automaton.
            automaton.Create_Random_and_Check(states, start_states, end_states, transitions, alphabet, minTime, maxTime, random_creation_bound);
            Refresh_Lists();
        }

        /// <summary>
        /// Replaces the automaton by a random untimed one
        /// </summary>
        public void Add_Random_Automaton(uint states, uint start_states, uint end_states, uint transitions, List<string> alphabet)
        {
            automaton.Create_Random_and_Check(states, start_states, end_states, transitions, alphabet, random_creation_bound);
            Refresh_Lists();
        }

        /// <summary>
        /// Checks the automaton and tells the user whether it is valid
        /// </summary>
        public void CheckAutomaton()
        {
            string log = "";
            // Check fills log through ref, and the else branch shows that text; the public field
            // upper_halting_bound_for_check sets the halting bound.
            if (automaton.Check(ref log, upper_halting_bound_for_check))
                MessageBox.Show("The automaton is valid", "Valid automaton", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            else
                MessageBox.Show(log, "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Returns a random walk through the automaton
        /// </summary>
        /// <returns></returns>
        public List<Transition> Send_Random_Walk()
        {
            return automaton.RandomWalk();
        }

        private void Refresh_Lists()
        {
            // Clearing ItemsSource first makes each list re-read its collection even when the
            // property hands back the same list object as before.
            statesList.ItemsSource = null;
            statesList.ItemsSource = automaton.Get_All_States;
            startStatesList.ItemsSource = null;
            startStatesList.ItemsSource = automaton.Get_All_Start_States;
            endStatesList.ItemsSource = null;
            endStatesList.ItemsSource = automaton.Get_All_End_States;
            transitionsList.ItemsSource = null;
            transitionsList.ItemsSource = automaton.Get_All_Transitions;
        }

        private string[] State_Names()
        {
            // Splits on commas, trims, and drops blanks, so "q0, q1,,q2 " gives q0, q1 and q2, and
            // empty text gives an empty array.
            return stateText.Text.Split(',').Select(x => x.Trim()).Where(x => x != "").ToArray();
        }

        private void Add_State_Click(object sender, RoutedEventArgs e)
        {
            automaton.Add_States(State_Names());
            Refresh_Lists();
        }

        private void Add_Start_State_Click(object sender, RoutedEventArgs e)
        {
            automaton.Add_Start_States(State_Names());
            Refresh_Lists();
        }

        private void Add_End_State_Click(object sender, RoutedEventArgs e)
        {
            automaton.Add_End_States(State_Names());
            Refresh_Lists();
        }

        private void Delete_Selected(object sender, KeyEventArgs e)
        {
            ListBox list = (ListBox)sender;
            // Acts only on the Delete key while something is selected; SelectedIndex is -1 when
            // nothing is.
            if (e.Key != Key.Delete || list.SelectedIndex < 0)
                return;
            // The sender is matched by reference, and any other list is taken to be the
            // transitions list, removed by index because its items come straight from
            // Get_All_Transitions in the same order.
            if (list == statesList)
                automaton.Remove_State((string)list.SelectedItem);
            else if (list == startStatesList)
                automaton.Remove_Start_State((string)list.SelectedItem);
            else if (list == endStatesList)
                automaton.Remove_End_State((string)list.SelectedItem);
            else
                automaton.Remove_Transition(list.SelectedIndex);
            Refresh_Lists();
        }

        /// <summary>
        /// Shows a file dialog and returns the chosen path, empty when none is chosen
        /// </summary>
        private static string Choose_File(System.Windows.Forms.FileDialog dlg, string title, string filter)
        {
            dlg.Title = title;
            dlg.Filter = filter;
            // The dialog result is ignored; on cancel FileName stays at its initial empty string,
            // which callers test for.
            dlg.ShowDialog();
            return dlg.FileName;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            automaton.Clear();
            Refresh_Lists();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            string path = Choose_File(new System.Windows.Forms.OpenFileDialog(), "Open an automaton", "XML files|*.xml|All files|*.*");
            if (path == "")
                return;
            // Loading into a separate object leaves the current automaton untouched when
            // Deserialize throws.
            Automaton opened = new Automaton();
            try
            {
                opened.Deserialize(path);
            }
            catch
            {
                MessageBox.Show("Error! The file is not a saved automaton.", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            automaton = opened;
            Refresh_Lists();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The chosen path reaches Serialize without a check, so a cancelled dialog passes
                // an empty string; any exception shows the message below and is not rethrown.
                automaton.Serialize(Choose_File(new System.Windows.Forms.SaveFileDialog(), "Save the automaton", "XML files|*.xml"));
            }
            catch
            {
                MessageBox.Show("Error! The automaton could not be saved there.", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void Add_Transition_Click(object sender, RoutedEventArgs e)
        {
            // The window opens only while its iExist flag is false.
            if (!Add_transition_window.iExist)
                new Add_transition_window { Owner = this }.Show();
        }

        private void Random_Automaton_Click(object sender, RoutedEventArgs e)
        {
            if (!Random_automaton.iExist)
                new Random_automaton { Owner = this }.Show();
        }

        private void Training_Set_Click(object sender, RoutedEventArgs e)
        {
            if (!Training_set_form.iExist)
                new Training_set_form { Owner = this }.Show();
        }

        private void Check_Expression_Click(object sender, RoutedEventArgs e)
        {
            // No iExist check here, so several expression windows can be open at once.
            new Check_expression_form { Owner = this }.Show();
        }

        private void Check_Automaton_Click(object sender, RoutedEventArgs e)
        {
            CheckAutomaton();
        }

        private void Show_Statistics(string text)
        {
            // Each request opens a new Statistics window, with the text set in textBox1 before it
            // is shown.
            Statistics statistics = new Statistics();
            statistics.textBox1.Text = text;
            statistics.Show();
        }

        private void Statistics_Click(object sender, RoutedEventArgs e)
        {
            Show_Statistics(Statistics_automata.Statistics_For_Automaton(automaton));
        }

        private void Experiment_Set_Statistics_Click(object sender, RoutedEventArgs e)
        {
            // An empty path means the dialog was cancelled, and then no window opens.
            string path = Choose_File(new System.Windows.Forms.OpenFileDialog(), "Choose an experiment set", "AGL experiment files|*.agl|XML files|*.xml|Text files|*.txt");
            if (path != "")
                Show_Statistics(Statistics_automata.Statistics_For_Experiment_Set(path));
        }
    }
}
