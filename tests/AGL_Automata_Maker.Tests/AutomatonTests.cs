/*
 * Tests Automaton with xUnit: editing by hand, random creation, the error text of Check,
 * expression checking, and an XML save and load. Chain builds the automaton most tests start from,
 * so each test can break one part of it and see what Check or Check_Expression reports.
 */
using System.Collections.Generic;
using System.IO;
using AGL_Automata_Maker;
using Xunit;

public class AutomatonTests
{
    // q0 (start) -a-> q1 -b-> q2 (end), timed when times are given
    static Automaton Chain(double time_a = -1, double time_b = -1)
    {
        Automaton automaton = new Automaton();
        automaton.Add_Start_States(new[] { "q0" });
        automaton.Add_End_States(new[] { "q2" });
        // Any negative time_a picks the untimed overload for both transitions and ignores time_b;
        // Chain(0, 0) still builds timed transitions of 0 ms.
        if (time_a < 0)
        {
            automaton.Add_Transition("q0", "q1", "a");
            automaton.Add_Transition("q1", "q2", "b");
        }
        else
        {
            automaton.Add_Transition(new Transition("q0", "q1", "a", time_a));
            automaton.Add_Transition(new Transition("q1", "q2", "b", time_b));
        }
        return automaton;
    }

    [Fact]
    public void Hand_built_untimed_automaton_checks_valid_and_removing_a_state_drops_its_transitions()
    {
        Automaton automaton = Chain();
        // An isolated state without transitions is still expected to leave the automaton valid.
        automaton.Add_States(new[] { "q3" });
        string log = "";
        Assert.True(automaton.Check(ref log, 100), log);
        Assert.False(automaton.timed);
        Assert.All(automaton.Get_All_Transitions, t => Assert.Equal(-1, t.time));
        // Expected order is the order of first addition: start q0, end q2, q1 from the
        // transitions, then q3.
        Assert.Equal(new[] { "q0", "q2", "q1", "q3" }, automaton.Get_All_States);
        Assert.Equal("q0 -> q1 : a", automaton.Get_Transition(0).ToString());

        // Both transitions touch q1, so both go, and the alphabet is then expected to be empty
        // because it comes from the remaining transitions.
        automaton.Remove_State("q1");
        Assert.Empty(automaton.Get_All_Transitions);
        Assert.Empty(automaton.Get_Alphabet);
        Assert.Equal(new[] { "q0", "q2", "q3" }, automaton.Get_All_States);

        automaton = Chain();
        automaton.Add_Transition("q2", "q0", "c");
        // The array overload removes the transitions at indices 0 and 1 together, leaving the c
        // transition at index 0.
        automaton.Remove_Transition(new[] { 0, 1 });
        Assert.Equal("q2 -> q0 : c", automaton.Get_Transition(0).ToString());
    }

    [Fact]
    public void Random_automata_timed_and_untimed_check_valid()
    {
        List<string> alphabet = new List<string> { "BA", "DI", "KO" };
        Automaton automaton = new Automaton();

        // Arguments: 4 states, 1 start, 1 end, 8 transitions, times between 100 and 500 ms, and
        // 100 attempts.
        automaton.Create_Random_and_Check(4, 1, 1, 8, alphabet, 100, 500, 100);
        Assert.True(automaton.Check());
        Assert.True(automaton.timed);
        Assert.All(automaton.Get_All_Transitions, t => Assert.InRange(t.time, 100, 500));
        Assert.Contains(" ms)", automaton.Get_Transition(0).ToString());

        automaton.Create_Random_and_Check(4, 1, 1, 8, alphabet, 100);
        Assert.True(automaton.Check());
        Assert.False(automaton.timed);
        Assert.All(automaton.Get_All_Transitions, t => Assert.Equal(-1, t.time));

        // Zero requested states is expected to give an empty state list.
        automaton.Create_Random_and_Check(0, 1, 1, 8, alphabet, 100);
        Assert.Empty(automaton.Get_All_States);
    }

    [Fact]
    public void Check_reports_each_error_in_its_log()
    {
        string log = "";
        Assert.True(Chain(0, 0).Check(ref log, 100), log);

        Automaton automaton = Chain();
        automaton.Remove_Start_State("q0");
        Assert.False(automaton.Check(ref log, 100));
        Assert.Equal("Error. No start states found.", log);

        automaton = Chain();
        automaton.Remove_End_State("q2");
        Assert.False(automaton.Check(ref log, 100));
        Assert.Equal("Error. No end states found.", log);

        automaton = Chain();
        // One timed transition among untimed ones is expected to fail the times check.
        automaton.Add_Transition("q2", "q0", "c", 200);
        Assert.False(automaton.Check(ref log, 100));
        Assert.StartsWith("Error. Incosistency found in transition times.", log);

        automaton = Chain();
        // Removing q1 -> q2 and adding q1 -> q0 leaves only the a/c cycle, from which q2 can never
        // be reached.
        automaton.Remove_Transition(1);
        automaton.Add_Transition("q1", "q0", "c");
        Assert.False(automaton.Check(ref log, 100));
        Assert.Equal("Error. The automaton does not halt.", log);
    }

    [Fact]
    public void Check_Expression_accepts_a_random_walk_and_rejects_wrong_starts_and_times()
    {
        Automaton automaton = Chain(250, 300);
        List<Transition> walk;
        // RandomWalk can return an empty list, so it is retried until a walk has transitions.
        do walk = automaton.RandomWalk(); while (walk.Count == 0);
        Assert.True(automaton.Check_Expression(walk));

        // "b" does not leave a start state, "a" alone stops at q1, which is not an end state, and
        // 299 differs from the 300 ms of b.
        Assert.False(automaton.Check_Expression(new List<string> { "b" }, new List<string> { "300" }));
        Assert.False(automaton.Check_Expression(new List<string> { "a" }, new List<string> { "250" }));
        Assert.False(automaton.Check_Expression(new List<string> { "a", "b" }, new List<string> { "250", "299" }));
        // Untimed transitions are checked with "-1" as each time.
        Assert.True(Chain().Check_Expression(new List<string> { "a", "b" }, new List<string> { "-1", "-1" }));
    }

    [Fact]
    public void Serialize_then_Deserialize_keeps_the_automaton()
    {
        string path = Path.GetTempFileName();
        Automaton saved = Chain(250, 300);
        saved.Add_States(new[] { "q3" });
        saved.Serialize(path);

        Automaton opened = new Automaton();
        opened.Deserialize(path);
        File.Delete(path);
        Assert.Equal(saved.Get_All_States, opened.Get_All_States);
        Assert.Equal(saved.Get_All_Start_States, opened.Get_All_Start_States);
        Assert.Equal(saved.Get_All_End_States, opened.Get_All_End_States);
        // The alphabet is rebuilt from the loaded transitions in order of appearance.
        Assert.Equal(new[] { "a", "b" }, opened.Get_Alphabet);
        Assert.True(opened.timed);
        Assert.Equal(new[] { "q0 -> q1 : a (250 ms)", "q1 -> q2 : b (300 ms)" },
                     opened.Get_All_Transitions.ConvertAll(t => t.ToString()));

        // Loading into the same object again is expected to reset timed from the new file.
        Chain().Serialize(path);
        opened.Deserialize(path);
        Assert.False(opened.timed);

        // A file that fails to open is let go of
        File.WriteAllText(path, "<Automaton timed=\"maybe\">");
        // "maybe" is not a boolean, so Deserialize is expected to throw FormatException.
        Assert.Throws<System.FormatException>(() => opened.Deserialize(path));
        // Opening with FileShare.None succeeds only if Deserialize released the file after
        // throwing.
        new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        File.Delete(path);
    }
}
