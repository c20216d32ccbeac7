/*
 * Builds plain-text statistics reports in two ways: by streaming once through an experiment XML
 * file of Stimulus and Phonem elements, and by querying an Automaton's states, transitions and
 * alphabet. Both methods return the whole report as one newline-separated string. The XML method
 * depends on document order, because each Phonem is credited to the most recently read Stimulus.
 * Any exception raised while that method reads or computes becomes a fixed error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AGL_Automata_Maker
{
    public static class Statistics_automata
    {
        /// <summary>
        /// Reads the file forward-only, accumulating counters, then derives percentages and means,
        /// builds the alphabet of distinct phonem texts and formats it all. A Stimulus whose
        /// training attribute is not exactly "true" (including a missing one) counts as a test
        /// stimulus, and among those only valid="true" counts as valid. Example: 4 stimuli with 1
        /// training gives 25% training and 75% testing.
        /// </summary>
        public static string Statistics_For_Experiment_Set(string path)
        {
            int stimulus_count, train_count, test_count, phonem_count,min_phonems,max_phonems,validation_true_count,validation_false_count;
            double percentage_of_training, percentage_of_testing,mean_phonem,mean_phonem_per_stimulus;
            int total_time,total_intro,total_after,total_running_time;
            stimulus_count = 0;
            train_count = 0;
            test_count = 0;
            phonem_count = 0;
            min_phonems = 0;
            max_phonems = 0;
            percentage_of_training = 0;
            percentage_of_testing = 0;
            total_time = 0;
            total_after = 0;
            total_intro = 0;
            validation_false_count = 0;
            validation_true_count = 0;
            List<string> alphabet = new List<string>();
            List<string> letters = new List<string>();
            List<int> total_times_of_phonem = new List<int>();
            List<double> percentages_of_phonems = new List<double>();
            List<int> phonems_per_stimulus = new List<int>();
            XmlTextReader reader = null;
            try 
            {
                reader = new XmlTextReader(path);
                // With no resolver, external resources the file refers to, such as a DTD, are not
                // fetched.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Stimulus")
                    {
                        stimulus_count++;
                        if (reader.GetAttribute("training") == "true")
                        {
                            train_count++;
                        }
                        else
                        {
                            test_count++;
                            if (reader.GetAttribute("valid") == "true")
                                validation_true_count++;
                            else
                                validation_false_count++;
                        }
                        // Every Stimulus must carry introtime and aftertime; a missing attribute
                        // makes int.Parse throw, which ends in the catch.
                        total_intro += int.Parse(reader.GetAttribute("introtime"));
                        total_after += int.Parse(reader.GetAttribute("aftertime"));
                        // Opens a zero slot for this stimulus so later Phonem elements can add to
                        // index stimulus_count - 1.
                        phonems_per_stimulus.Add(0);
                    }
                    if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "Phonem"))
                    {
                        phonem_count++;
                        total_time += int.Parse(reader.GetAttribute("time"));
                        // Moves to the next node and records its value, so the letter must be the
                        // Phonem's immediate text content.
                        reader.Read();
                        letters.Add(reader.Value);
                        // A Phonem before any Stimulus would index -1 here, throw, and produce the
                        // error message.
                        phonems_per_stimulus[stimulus_count - 1] = phonems_per_stimulus[stimulus_count - 1] + 1;


                    }
                }
                // With zero stimuli these double divisions give NaN instead of throwing, but Min
                // further down then throws on the empty list.
                percentage_of_training = ((double)train_count / stimulus_count) * 100.0;
                percentage_of_testing = ((double)test_count / stimulus_count) * 100.0;
                // Mean duration per phonem in ms, e.g. 3 phonems totalling 900 ms gives 300.
                mean_phonem = (double)total_time / phonem_count;
                mean_phonem_per_stimulus = (double)phonem_count / stimulus_count;
                // Phonem, intro and after times are all summed as milliseconds, matching the ms
                // labels below.
                total_running_time = total_time + total_after + total_intro;
                // Collects distinct letters in first-seen order, e.g. [b, a, b] becomes [b, a].
                // The later lists are indexed in this same order.
                for(int i=0;i<letters.Count;i++)
                {
                    if (!alphabet.Exists(x => x == letters[i]))
                    {
                        alphabet.Add(letters[i]);
                    }
                }
                // Counts each alphabet entry over all letters; for [b, a, b] this gives [2, 1].
                for(int i=0;i<alphabet.Count;i++)
                {
                    int count = 0;
                    for (int j = 0; j < letters.Count; j++)
                    {
                        if (letters[j] == alphabet[i])
                            count++;
                    }
                    total_times_of_phonem.Add(count);
                }
                for(int i=0;i<total_times_of_phonem.Count;i++)
                {
                    // Stores a fraction from 0 to 1 of all recorded letters, e.g. 2 of 3 gives
                    // 0.667. It is turned into a percentage when printed.
                    percentages_of_phonems.Add((double)total_times_of_phonem[i] / letters.Count);
                }
                // The fewest and most phonems found in any single stimulus. Enumerable.Min throws
                // on an empty list, so a file with no stimuli ends in the catch.
                min_phonems=phonems_per_stimulus.Min();
                max_phonems = phonems_per_stimulus.Max();
                
                // Numbers are formatted with ToString under the current culture, so the decimal
                // separator follows machine settings.
                string to_return;
                to_return = "Number of stimuli: ";
                to_return += stimulus_count.ToString();
                to_return += "\n";
                to_return += "Number of training stimuli: ";
                to_return += train_count.ToString();
                to_return += "\n";
                to_return += "Number of testing stimuli: ";
                to_return += test_count.ToString();
                to_return += "\n";
                to_return += "Percentage of training stimuli: ";
                to_return = to_return + percentage_of_training.ToString() + "%";
                to_return += "\n";
                to_return += "Percentage of testing stimuli: ";
                to_return = to_return + percentage_of_testing.ToString() + "%";
                to_return += "\n";
                to_return += "Number of valid testing stimuli: ";
                to_return += validation_true_count.ToString();
                to_return += "\n";
                to_return += "Number of invalid testing stimuli: ";
                to_return += validation_false_count.ToString();
                to_return += "\n";
                to_return += "Total number of phonems: ";
                to_return += phonem_count.ToString();
                to_return += "\n";
                to_return += "Total time of phonems: ";
                // Divides by 1000.0 so the seconds keep their fraction, e.g. 2500 ms shows as 2.5
                // sec.
                to_return += total_time.ToString() + " ms (" + (total_time / 1000.0).ToString() + " sec)";
                to_return += "\n";
                to_return += "Total running time (without messages): ";
                to_return += total_running_time.ToString() + " ms (" + (total_running_time / 1000.0).ToString() + " sec)";
                to_return += "\n";
                to_return += "Minimum phonems: ";
                to_return = to_return + min_phonems.ToString();
                to_return += "\n";
                to_return += "Maximum phonems: ";
                to_return = to_return + max_phonems.ToString();
                to_return += "\n";
                to_return += "Mean time per phonem: ";
                to_return = to_return + mean_phonem.ToString();
                to_return += "\n";
                to_return += "Mean phonems per stimulus: ";
                to_return = to_return + mean_phonem_per_stimulus.ToString();
                to_return += "\n";
                to_return += "****************************************\n";
                to_return += "ALPHABET\n";
                for(int i=0;i<alphabet.Count;i++)
                {
                    to_return += alphabet[i];
                    to_return += ", total instances: " + total_times_of_phonem[i];
                    to_return += ", percentage of total instances: " + (percentages_of_phonems[i] * 100.0).ToString() + "%" ;
                    to_return += "\n";
                }
                return to_return;

            }
            catch
            {
                // Reached for a missing file, malformed XML, an unparsable attribute, a Phonem
                // before any Stimulus or an empty stimulus list.
                return "Unknown error. Check the file for any incosistencies.";
            }
            finally
            {
                // Runs after either return, so the file handle is released on success and on
                // failure.
                if (reader != null)
                    reader.Close();
            }
        }
        /// <summary>
        /// Lists the automaton's counts and alphabet, how many transitions touch each state, the
        /// timed flag and the transition time range.
        /// </summary>
        public static string Statistics_For_Automaton(Automaton automaton)
        {
            string to_return = "Number of states :" + automaton.Get_All_States.Count + "\n";
            to_return = to_return + "Number of start states :" + automaton.Get_All_Start_States.Count + "\n";
            to_return = to_return + "Number of end states :" + automaton.Get_All_End_States.Count + "\n";
            to_return = to_return + "Number of transitions :" + automaton.Get_All_Transitions.Count + "\n";
            to_return = to_return + "*****************************\n";
            to_return = to_return + "ALPHABET\n";
            for (int i = 0; i < automaton.Get_Alphabet.Count; i++)
                to_return = to_return + automaton.Get_Alphabet[i] + "\n";
            to_return = to_return + "*****************************\n";
            for(int i=0;i< automaton.Get_All_States.Count;i++)
            {
                int count = 0;
                for (int j = 0; j < automaton.Get_All_Transitions.Count; j++)
                {
                    // A transition counts once for a state when either end matches, so a self-loop
                    // adds 1, not 2. With transitions A→B and B→B, A gets 1 and B gets 2.
                    if (automaton.Get_All_Transitions[j].first_state == automaton.Get_All_States[i] || automaton.Get_All_Transitions[j].second_state == automaton.Get_All_States[i])
                    {
                        count++;
                    }
                }
                to_return = to_return + "State " + automaton.Get_All_States[i] + " is in " + count.ToString() + " transitions\n";
            }
            to_return = to_return + "*****************************\n";
            to_return = to_return + "Timed: " + automaton.timed.ToString();
            to_return = to_return + "\n";
            // Max and Min throw on an empty sequence, so the time range is only computed when at
            // least one transition exists.
            if (automaton.Get_All_Transitions.Count > 0)
            {
                // Times are printed unformatted with no unit, taken straight from each
                // transition's time member.
                to_return = to_return + "Maximum time :" + automaton.Get_All_Transitions.Max(a => a.time);
                to_return = to_return + "\n";
                to_return = to_return + "Minimum time :" + automaton.Get_All_Transitions.Min(a => a.time);
            }
            else
                to_return = to_return + "No transitions to display maximum and minimum times\n";
            // The string ends without a newline when times were printed, but with one after the
            // no-transitions message.
            return to_return;
        }
    }
}
