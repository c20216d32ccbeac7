/*
 * Writes a training set file from random walks of the owning MainWindow's automaton. The path
 * comes from the text box or a save dialog. The button first checks the automaton, then the number
 * fields, and only then calls MakeSet. MakeSet opens the file, writes a Trial element holding a
 * message and one XML block per stimulus, and closes it. Timed or untimed output follows the
 * automaton's timed flag, and a static flag marks the window as open from construction until
 * unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// Interaction logic for Training_set_form.xaml
    /// </summary>
    public partial class Training_set_form : Window
    {
        public static bool iExist = false;
        string path;
        System.Random rand;
        /// <summary>
        /// Copied from the main window at the start of each MakeSet; it caps the number of walk
        /// attempts per stimulus.
        /// </summary>
        public int training_stimulus_bound { get; set; }

        public Training_set_form()
        {
            iExist = true;
            rand = new System.Random();
            InitializeComponent();
        }

        private void Unload_Form(object sender, RoutedEventArgs e)
        {
            iExist = false;
        }

        private void filePathText_TextChanged(object sender, TextChangedEventArgs e)
        {
            path = filePathText.Text;
        }

        private void TextFoc(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Title = "Choose a path to create the training set";
            dlg.Filter = "AGL experiment files|*.agl|XML files|*.xml|Text files|*.txt";
            dlg.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // A cancelled dialog leaves FileName empty, so path keeps its earlier value and the
            // text box is refilled with it.
            dlg.ShowDialog();
            if (dlg.FileName != "")
            {
                path = dlg.FileName;
            }
            filePathText.Text = path;
        }

        private void KeyDNumOnly(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) == false && (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) == false)
            {
                e.Handled = true;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            MainWindow fm = this.Owner as MainWindow;
            String strErr = "";
            // The automaton check uses the main window's halting bound and fills strErr with the
            // reason when it fails.
            if (!fm.ReturnAutomaton().Check(ref strErr, fm.upper_halting_bound_for_check))
            {
                MessageBox.Show(strErr, "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                if (!Check())
                    return;
                if (fm.ReturnAutomaton().timed == true)
                    MakeSet(true);
                else
                    MakeSet(false);
            }
        }

        private void MakeSet(Boolean timed)
        {
            MainWindow fm = this.Owner as MainWindow;
            training_stimulus_bound = fm.training_stimulus_bound;
            StreamWriter newSet;
            try
            {
                // If the path cannot be opened, for example when it is empty or invalid, one
                // message is shown and nothing is written.
                newSet = new System.IO.StreamWriter(path);
            }
            catch
            {
                MessageBox.Show("Error! Invalid path.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            List<Transition> walk;
            // The upper bound is excluded, so a range of 5 to 10 gives 5 to 9 stimuli, or exactly
            // min when both are equal.
            int num_stim = rand.Next(int.Parse(numStimuliMin.Text), int.Parse(numStimuliMax.Text));
            int min_length = int.Parse(lengthStimuliMin.Text), max_length = int.Parse(lengthStimuliMax.Text);
            newSet.Write("<Trial>");
            newSet.Write("<Message time=\"" + messageTimeText.Text + "\">");
            newSet.Write(messageText.Text);
            newSet.Write("</Message>");
            for (int i = 0; i < num_stim; i++)
            {
                int k = 0;
                // A new walk for each stimulus, until one has the asked length or the bound of tries is reached
                do
                {
                    walk = fm.Send_Random_Walk();
                    k++;
                } while ((walk.Count < min_length || walk.Count > max_length) && k < training_stimulus_bound);
                // With a bound of 100, a stimulus whose 100 walks all fall outside the length
                // range ends the whole set here; the file keeps what was already written.
                if (walk.Count < min_length || walk.Count > max_length)
                {
                    newSet.Close();
                    MessageBox.Show("Error! No walk of the asked length was found in " + training_stimulus_bound + " tries.", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                if (timed == true)
                    newSet.Write(Automaton.WalkToXML_Timed_Training(walk, double.Parse(introTimeText.Text), double.Parse(afterTimeText.Text)));
                else
                    newSet.Write(Automaton.WalkToXML_Untimed_Training(walk, double.Parse(introTimeText.Text), double.Parse(afterTimeText.Text), fm.ReturnAutomaton().stimulus_time));
            }
            newSet.Write("</Trial>");
            newSet.Close();
        }

        private bool Check()
        {
            // The times must parse as whole numbers here, even though MakeSet reads them as
            // doubles.
            if (new[] { introTimeText, afterTimeText, numStimuliMin, numStimuliMax, lengthStimuliMin, lengthStimuliMax }.Any(x => !int.TryParse(x.Text, out _)))
            {
                MessageBox.Show("Error! Every number must be filled in.", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(lengthStimuliMin.Text) > int.Parse(lengthStimuliMax.Text))
            {
                MessageBox.Show("Error! Min length of stimuli can't be larger than max length of stimuli.", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else if (int.Parse(numStimuliMin.Text) > int.Parse(numStimuliMax.Text))
            {
                MessageBox.Show("Error! Min number of stimuli can't be larger than max number of stimuli.", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else
                return true;
        }
    }
}
