/*
 * Tests Statistics_automata. An experiment file is assembled from the four WalkToXML generators
 * and a Message element, and the counts in the report are checked; a second file with a bad
 * attribute is expected to yield the fixed error message. A small automaton checks the per-state
 * counts and the time range.
 */
using System.Collections.Generic;
using System.IO;
using AGL_Automata_Maker;
using Xunit;

public class Statistics_automataTests
{
    [Fact]
    public void Experiment_set_of_training_and_testing_stimuli_is_counted()
    {
        List<Transition> walk = new List<Transition> { new Transition("q0", "q1", "BA", 250), new Transition("q1", "q2", "DI", 300) };
        string path = Path.GetTempFileName();
        // The Message element is not expected to count among the 4 stimuli, which come from the
        // four generator calls.
        File.WriteAllText(path, "<Trial><Message time=\"1000\">Listen</Message>"
            + Automaton.WalkToXML_Timed_Training(walk, 500, 500)
            + Automaton.WalkToXML_Untimed_Training(walk, 500, 500, 2500)
            + Automaton.WalkToXML_Timed_Testing(walk, 500, 500, true, "")
            + Automaton.WalkToXML_Untimed_Testing(walk, 500, 500, 2500, false)
            + "</Trial>");
        string statistics = Statistics_automata.Statistics_For_Experiment_Set(path);
        Assert.Contains("Number of stimuli: 4\n", statistics);
        Assert.Contains("Number of training stimuli: 2\n", statistics);
        Assert.Contains("Number of valid testing stimuli: 1\n", statistics);
        Assert.Contains("Number of invalid testing stimuli: 1\n", statistics);
        Assert.Contains("Total number of phonems: 6\n", statistics);
        Assert.Contains("Minimum phonems: 1\nMaximum phonems: 2\n", statistics);
        // A stimulus is named by its phonems joined together, so BA then DI gives BADI.
        Assert.Contains("BADI, total instances: 2", statistics);
        // The file is let go of, after the statistics and after an error
        new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

        // "soon" cannot be read as a number, so the whole report is replaced by the generic error
        // text.
        File.WriteAllText(path, "<Trial><Stimulus introtime=\"soon\" aftertime=\"0\" training=\"true\"></Stimulus></Trial>");
        Assert.Equal("Unknown error. Check the file for any incosistencies.", Statistics_automata.Statistics_For_Experiment_Set(path));
        // Exclusive open proves the file was released after the error too.
        new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        File.Delete(path);
    }

    [Fact]
    public void Automaton_statistics_count_states_and_transitions_per_state()
    {
        Automaton automaton = new Automaton();
        automaton.Add_Start_State("q0");
        automaton.Add_End_State("q1");
        automaton.Add_Transition("q0", "q1", "BA", 250);
        automaton.Add_Transition("q1", "q1", "DI", 300);
        automaton.Add_State("q2");
        string statistics = Statistics_automata.Statistics_For_Automaton(automaton);
        Assert.Contains("Number of states :3\n", statistics);
        Assert.Contains("Number of transitions :2\n", statistics);
        Assert.Contains("ALPHABET\nBA\nDI\n", statistics);
        // q1 is counted once for each transition it appears in: once for q0 -> q1 and once for its
        // self-loop, giving 2.
        Assert.Contains("State q0 is in 1 transitions\nState q1 is in 2 transitions\nState q2 is in 0 transitions\n", statistics);
        // The report gives the largest and smallest transition times, here 300 and 250.
        Assert.Contains("Maximum time :300\nMinimum time :250", statistics);
    }
}
