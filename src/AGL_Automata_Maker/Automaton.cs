using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Threading.Tasks;
using System.IO;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// Implementation of a class for a path-generating automaton. It can be deterministic or non-deterministic. It can have timings or not
    /// </summary>
    [Serializable]
    public class Automaton
    {
        // The list of states contained in the automaton
        List<string> states = new List<string>();
        // The list of start states, from this states is possibe to start outputting strings of the language
        List<string> start_states = new List<string>();
        // The list of end states, the words are terminated when reaching end states
        List<string> end_states = new List<string>();
        // The list of transitions between the states of the automaton. Can be either timed or untimed
        List<Transition> transitions = new List<Transition>();
        // The list of all the phonems contained in the alphabet of the language
        List<string> alphabet = new List<string>();
        // Random number generator
        Random rand = new Random();

        private bool timed_automaton;

        /// <summary>
        /// Indicates if the automaton is timed
        /// </summary>
        public bool timed
        {
            get { return timed_automaton; }
            set { timed_automaton = value; }
        }

        private int stimulus_time_automaton;

        /// <summary>
        /// Indicates the stimulus time fot the flash illusion test
        /// </summary>
        public int stimulus_time
        {
            get { return stimulus_time_automaton; }
            set { stimulus_time_automaton = value; }
        }

        /// <summary>
        /// Initializes a new automaton. By default, the parameterless constructor creates a timed automaton with 2500ms of app exposition
        /// </summary>
        public Automaton()
        {
            // These are only defaults. Add_Transition overloads and Deserialize change the timed
            // flag later.
            timed = true;
            stimulus_time = 2500;
        }

        #region States

        /// <summary>
        /// Returns the state at index position of all the available states contained in the autp¡mata
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string Get_State(int index)
        {
            return states[index];
        }

        /// <summary>
        /// Returns all the states contained in the automata
        /// </summary>
        public List<string> Get_All_States
        {
            // Returns the live list, so changes made through it skip the duplicate checks and the
            // alphabet rebuild.
            get { return states; }
        }

        /// <summary>
        /// Adds an array of states to the automaton
        /// </summary>
        /// <param name="states"></param>
        public void Add_States(string[] states)
        {//si no exoste el estado, creara un estado que podría no ser end o start
            for (int i = 0; i < states.Length; i++)
            {
                // A name already present is skipped, so the list never holds the same name twice
                // through this method.
                if(this.states.Find(x => x == states[i]) == null)
                {
                    this.states.Add(states[i]);
                }
            }
        }

        /// <summary>
        /// Adds a single state to the automaton
        /// </summary>
        /// <param name="state"></param>
        public void Add_State(string state)
        {
            if(states.Find(x => x == state) == null)
            {
                states.Add(state);
            }
        }

        /// <summary>
        /// Removes an array of states
        /// </summary>
        /// <param name="states"></param>
        public void Remove_States(string[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                // Each name is removed from all three state lists and from every transition that
                // touches it, so no stale reference to it remains.
                this.states.Remove(states[i]);
                start_states.Remove(states[i]);
                end_states.Remove(states[i]);
                for (int j = 0; j < transitions.Count; j++)
                {
                    if (transitions[j].first_state == states[i] || transitions[j].second_state == states[i])
                    {
                        transitions.RemoveAt(j);
                        // RemoveAt shifts the next transition into index j, so stepping back keeps
                        // it from being skipped.
                        j--;
                    }
                }
            }
            // Letters that were used only by the removed transitions must leave the alphabet.
            MakeAlphabet();
        }

        /// <summary>
        /// Removes a single state by a given string
        /// </summary>
        /// <param name="state"></param>
        public void Remove_State(string state)
        {
            states.Remove(state);
            start_states.Remove(state);
            end_states.Remove(state);
            for (int i = 0; i < transitions.Count; i++)
            {
                if (transitions[i].first_state == state || transitions[i].second_state == state)
                {
                    transitions.RemoveAt(i);
                    // Stepping back re-examines the transition that RemoveAt moved into index i.
                    i--;
                }
            }
            // Rebuilt so that letters only the removed transitions used disappear.
            MakeAlphabet();
        }
        #endregion

        #region Start States
        /// <summary>
        /// Returns the start state at index position of all the available states contained in the automaton
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string Get_Start_State(int index)
        {
            return start_states[index];
        }

        /// <summary>
        /// Returns all the start states contained in the automaton
        /// </summary>
        public List<string> Get_All_Start_States
        {
            get { return start_states; }
        }

        /// <summary>
        /// Adds an array of start states to the automaton
        /// </summary>
        /// <param name="states"></param>
        public void Add_Start_States(string[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if(start_states.Find(x => x == states[i]) == null)
                {
                    // A start state is also registered as a state, so the membership check in
                    // Check holds.
                    start_states.Add(states[i]);
                    if(this.states.Find(x => x == states[i]) == null)
                    {
                        this.states.Add(states[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a single start state to the automaton by a given string
        /// </summary>
        /// <param name="states"></param>
        public void Add_Start_State(string state)
        {
            if(start_states.Find(x => x == state) == null)
            {
                start_states.Add(state);
                if(states.Find(x => x == state) == null)
                {
                    states.Add(state);
                }
            }
        }

        /// <summary>
        /// Removes an array of start states
        /// </summary>
        /// <param name="states"></param>
        public void Remove_Start_States(string[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                start_states.Remove(states[i]);
            }
        }

        /// <summary>
        /// Removes a single start state by a given string
        /// </summary>
        /// <param name="states"></param>
        public void Remove_Start_State(string state)
        {
            // The name stays in the state list and in any transitions.
            start_states.Remove(state);
        }
        #endregion

        #region End States
        /// <summary>
        /// Returns the end state at index position of all the available states contained in the automaton
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string Get_End_State(int index)
        {
            return end_states[index];
        }

        /// <summary>
        /// Returns all the end states contained in the automaton
        /// </summary>
        public List<string> Get_All_End_States
        {
            get { return end_states; }
        }

        /// <summary>
        /// Adds an array of end states to the automaton
        /// </summary>
        /// <param name="states"></param>
        public void Add_End_States(string[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if(end_states.Find(x => x == states[i]) == null)
                {
                    end_states.Add(states[i]);
                    if(this.states.Find(x => x == states[i]) == null)
                    {
                        this.states.Add(states[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a single End state to the automaton by a given string
        /// </summary>
        /// <param name="states"></param>
        public void Add_End_State(string state)
        {
            if(end_states.Find(x => x == state) == null)
            {
                // An end state is also registered as a state, keeping Check's membership rule.
                end_states.Add(state);
                if(states.Find(x => x == state) == null)
                {
                    states.Add(state);
                }
            }
        }

        /// <summary>
        /// Removes an array of end states
        /// </summary>
        /// <param name="states"></param>
        public void Remove_End_States(string[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                end_states.Remove(states[i]);
            }
        }

        /// <summary>
        /// Removes a single End state by a given string
        /// </summary>
        /// <param name="states"></param>
        public void Remove_End_State(string state)
        {
            // Only the end mark is dropped; the state and its transitions stay.
            end_states.Remove(state);
        }
        #endregion

        #region Transitions
        /// <summary>
        /// Returns the transition at index position of all the available transitions contained in the automaton
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Transition Get_Transition(int index)
        {
            return transitions[index];
        }

        /// <summary>
        /// Returns all the transitions contained in the automaton
        /// </summary>
        public List<Transition> Get_All_Transitions
        {
            // The live list is returned, so edits made through it do not rebuild the alphabet.
            get { return transitions; }
        }

        /// <summary>
        /// Add a single transition to the automaton by a set of given values. This function does not create timed transitions
        /// </summary>
        /// <param name="first_state">The departing state</param>
        /// <param name="second_state">The arrival state</param>
        /// <param name="letter">The letter/phonem that allows the transition</param>
        public void Add_Transition(string first_state, string second_state, string letter)
        {
            // Memory optimization control:
            // Adds only the first transition found between two states.
            // Do not allow more that one transition between two states directed to the same state
            for (int i = 0; i < transitions.Count; i++)
            {
                // Duplicates are matched on the pair of states only, not on the letter. A second
                // letter between the same two states is silently dropped, and no error is raised.
                if (transitions[i].first_state == first_state && transitions[i].second_state == second_state)
                {
                    return;
                }
            }

            // Adding the transition
            transitions.Add(new Transition(first_state, second_state, letter));

            // Checking states consistency
            if (states.Find(x => x == first_state) == null)
            {
                states.Add(first_state);
            }
            if (states.Find(x => x == second_state) == null)
            {
                states.Add(second_state);
            }
            MakeAlphabet();
            // Adding any untimed transition marks the whole automaton as untimed, even if timed
            // transitions are already present.
            timed = false;
        }//untimed

        /// <summary>
        /// Add a single transition to the automaton by a set of given values. This function creates timed transitions
        /// </summary>
        /// <param name="first_state">The departing state</param>
        /// <param name="second_state">The arrival state</param>
        /// <param name="letter">The letter/phonem that allows the transition</param>
        /// <param name="time">The time expressed in ms which is required to perform the transition</param>
        public void Add_Transition(string first_state, string second_state, string letter, double time)
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                if (transitions[i].first_state == first_state && transitions[i].second_state == second_state)
                {
                    return;
                }
            }
            transitions.Add(new Transition(first_state, second_state, letter, time));
            if (states.Find(x => x == first_state) == null)
            {
                states.Add(first_state);
            }
            if (states.Find(x => x == second_state) == null)
            {
                states.Add(second_state);
            }
            MakeAlphabet();
            timed = true;
        }//timed

        /// <summary>
        /// Add a single transition to the automaton by a set of given values.
        /// </summary>
        /// <param name="first_state">The departing state</param>
        /// <param name="second_state">The arrival state</param>
        /// <param name="letter">The letter/phonem that allows the transition</param>
        /// <param name="minTime">Minimal bound of the transition time expressed in ms</param>
        /// <param name="maxTime">Maximal bound of the transition time expressed in ms</param>
        public void Add_Transition(string first_state, string second_state, string letter, double minTime, double maxTime)
        {
            // The time is drawn and cut down to whole milliseconds before the duplicate check, so
            // the generator advances even when nothing is added. For example, min 200, max 300 and
            // a draw of 0.456 give 245.6, stored as 245.
            double time = (int)(minTime + (maxTime - minTime) * rand.NextDouble());
            // Memory optimization control:
            // Adds only the first transition found between two states.
            // Do not allow more that one transition between two states directed to the same state
            for (int i = 0; i < transitions.Count; i++)
            {
                if (transitions[i].first_state == first_state && transitions[i].second_state == second_state)
                {
                    return;
                }
            }

            // Adding the transition
            transitions.Add(new Transition(first_state, second_state, letter, time));

            // Checking states consistency
            if (states.Find(x => x == first_state) == null)
            {
                states.Add(first_state);
            }
            if (states.Find(x => x == second_state) == null)
            {
                states.Add(second_state);
            }
            // Unlike the other overloads, this one leaves the timed flag unchanged.
            MakeAlphabet();
        }//no timed

        /// <summary>
        /// Adds a new transition to the transitions list
        /// </summary>
        /// <param name="trans"></param>
        public void Add_Transition(Transition trans)
        {
            // Memory optimization control:
            // Adds only the first transition found between two states.
            // Do not allow more that one transition between two states directed to the same state
            for (int i = 0; i < transitions.Count; i++)
            {
                if (transitions[i].first_state == trans.first_state && transitions[i].second_state == trans.second_state)
                {
                    return;
                }
            }

            // Adding the transition
            transitions.Add(trans);

            // Checking states consistency
            if (states.Find(x => x == trans.first_state) == null)
            {
                states.Add(trans.first_state);
            }
            if (states.Find(x => x == trans.second_state) == null)
            {
                states.Add(trans.second_state);
            }

            MakeAlphabet();
            // Adding a transition object always marks the automaton as timed, whatever time it
            // carries.
            timed = true;
        }//timed

        /// <summary>
        /// Adds a new transition to the transitions list and replaces a pre-existent one if found a transition between the two states
        /// </summary>
        /// <param name="trans"></param>
        public void Add_Transition_and_Replace(Transition trans)
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                if (transitions[i].first_state == trans.first_state && transitions[i].second_state == trans.second_state)
                {
                    // Each removal also rebuilds the alphabet before the new transition is added.
                    Remove_Transition(i);
                }
            }

            transitions.Add(trans);
            if (states.Find(x => x == trans.first_state) == null)
            {
                states.Add(trans.first_state);
            }
            if (states.Find(x => x == trans.second_state) == null)
            {
                states.Add(trans.second_state);
            }
            MakeAlphabet();
            // Replacing a transition this way marks the whole automaton as timed.
            timed = true;
        }//timed

        /// <summary>
        /// Removes a transition from the automaton. Can be empty
        /// </summary>
        /// <param name="index"></param>
        public void Remove_Transition(int index)
        {
            // An index out of range throws from RemoveAt, and nothing is changed.
            transitions.RemoveAt(index);
            MakeAlphabet();
        }

        /// <summary>
        /// Removes an array of transitions from the automaton. Can be empty
        /// </summary>
        /// <param name="indexes"></param>
        public void Remove_Transition(int[] indexes)
        {
            // From the highest index down, so that each removal leaves the lower indexes in place
            int[] descending = indexes.OrderByDescending(x => x).ToArray();
            for (int i = 0; i < descending.Length; i++)
            {
                transitions.RemoveAt(descending[i]);
            }
            MakeAlphabet();
        }
        #endregion
        #region Alphabet
        /// <summary>
        /// Creates the alphabet of the automaton from the transitions list.
        /// </summary>
        private void MakeAlphabet()
        {
            // A fresh list replaces the old one, and letters keep the order in which they first
            // appear in the transitions.
            alphabet = new List<string>();
            for (int i = 0; i < transitions.Count; i++)
            {
                if (!alphabet.Exists(x => x == transitions[i].letter))
                {
                    alphabet.Add(transitions[i].letter);
                }
            }
        }

        /// <summary>
        /// Returns the automaton's alphabet
        /// </summary>
        public List<string> Get_Alphabet { get { return alphabet; } }
        #endregion

        /// <summary>
        /// Clones the automaton and returns the copy. Any changes to the cloned object will not alter the original source
        /// </summary>
        /// <returns></returns>
        public Automaton Clone()
        {
            // The state and transition lists are new lists, so adding or removing entries in the
            // copy leaves the source lists unchanged.
            return new Automaton
            {
                states = new List<string>(this.states),
                start_states = new List<string>(this.start_states),
                end_states = new List<string>(this.end_states),
                transitions = new List<Transition>(this.transitions),
                timed = this.timed,
                alphabet = this.alphabet,
                stimulus_time = this.stimulus_time
            };
        }

        /// <summary>
        /// Clears all the automaton's content
        /// </summary>
        public void Clear()
        {
            // stimulus_time is not reset here and survives a Clear.
            timed = true;
            states = new List<string>();
            start_states = new List<string>();
            end_states = new List<string>();
            transitions = new List<Transition>();
            MakeAlphabet();
        }

        /// <summary>
        /// Checks the triviality of the automaton which means there are no inconsistencies between states in transitions or declared start and end states.
        /// </summary>
        /// <returns></returns>
        public bool Check()
        {
            string log = "";
            // The default bound gives 100 walks of up to 100 steps each. The error text is thrown
            // away, and only the result is returned.
            return Check(ref log, 100);
        }

        /// <summary>
        /// Checks the triviality of the automaton which means there are no inconsistencies between states in transitions or declared start and end states.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="upper_halting_bound"></param>
        /// <returns></returns>
        public bool Check(ref string log, int upper_halting_bound)
        {
            // Starting states are validated
            #region Start States
            for (int i = 0; i < start_states.Count; i++)
            {
                if (states.Find(x => x == start_states[i]) == null)
                {
                    log = "Error found at start states; state :" + start_states[i];
                    return false;
                }
            }
            #endregion

            // End states are validated
            #region End States
            for (int i = 0; i < end_states.Count; i++)
            {
                if (states.Find(x => x == end_states[i]) == null)
                {
                    log = "Error found at end states; state :" + end_states[i];
                    return false;
                }
            }
            #endregion

            // Transitions are validated
            #region Transitions
            for (int i = 0; i < transitions.Count; i++)
            {
                if (states.Find(x => x == transitions[i].first_state) == null)
                {
                    log = "Error found at transitions; first state :" + transitions[i].first_state;
                    return false;
                }
                if (states.Find(x => x == transitions[i].second_state) == null)
                {
                    log = "Error found at transitions; second state :" + transitions[i].second_state;
                    return false;
                }
            }
            #endregion

            // Necessary states are checked
            #region Empty Check of states required
            if (start_states.Count == 0)
            {
                log = "Error. No start states found.";
                return false;
            }
            if (end_states.Count == 0)
            {
                log = "Error. No end states found.";
                return false;
            }
            #endregion

            // Times positivity is validated
            #region Transition times timing consistency
            bool hasNegative = false, hasPositive = false;
            for (int i = 0; i < transitions.Count; i++)
            {
                if (transitions[i].time < 0) hasNegative = true;
                else if (transitions[i].time > 0) hasPositive = true;
                if (hasNegative && hasPositive)
                {
                    log = "Error. Incosistency found in transition times. Some are negative, while some others are positive.";
                    return false;
                }
            }
            #endregion

            // Halting is validated
            #region Halting
            bool Halts = false;
            // Runs up to upper_halting_bound random walks of at most upper_halting_bound steps
            // each. With the default of 100, that is 100 walks of up to 100 steps. The automaton
            // passes as soon as one walk reaches an end state and stops there. Since this is
            // random, a failure shows only that no sampled walk halted.
            Parallel.For(0, upper_halting_bound, (i, loopstate) =>
            {
                List<Transition> walk;
                // Random is not thread-safe: one walk at a time draws from it
                lock (rand) walk = RandomWalk(upper_halting_bound);
                if (walk.Count > 0)
                {
                    // Threads only ever set this flag to true, never back to false, so concurrent
                    // writes all agree.
                    Halts = true;
                    loopstate.Stop();
                }
            });
            if (Halts) return true;

            log = "Error. The automaton does not halt.";
            return false;
            #endregion
        }

        /// <summary>
        /// Checks wether the automaton is able to generate the expressions in the in  list of phoneme/time pairs
        /// </summary>
        /// <param name="phonems"></param>
        /// <param name="times"></param>
        /// <returns></returns>
        public bool Check_Expression(List<string> phonems, List<string> times)
        {
            // We start from all the transitions that track a phonem in the list
            List<Transition> possible_transitions = new List<Transition>();

            // Initially we want to consider all the possible walks that generate this pair, so we cover every path in the NFA
            List<Transition> prev_transitions_states = new List<Transition>();
            // Keeps every transition that could match the current position, not a single path.
            // Position i only has to link to some candidate kept at position i - 1. An empty
            // phonems list never enters the loop and returns true.
            for (int i = 0; i < phonems.Count; i++)
            {
                // Times are compared as the text of ToString, which depends on the current
                // culture. Entries in times must be written the way double.ToString writes them,
                // and times needs at least as many entries as phonems.
                possible_transitions = transitions.FindAll(x => x.letter == phonems[i] && x.time.ToString() == times[i]);
                // If is the first node in the phonem expression, then it has to be a start state, and an end state follows it when it is the only node
                if (i == 0)
                {
                    for (int j = 0; j < possible_transitions.Count; j++)
                    {
                        // A one-phoneme expression is handled entirely here, because the else-if
                        // branch for the last position is only reached when there are two or more
                        // phonemes. Such an expression needs a transition from a start state to an
                        // end state.
                        if (!start_states.Exists(x => x == possible_transitions[j].first_state) || (phonems.Count == 1 && !end_states.Exists(x => x == possible_transitions[j].second_state)))
                        {
                            possible_transitions.RemoveAt(j);
                            j--;
                        }
                    }
                }
                // If is the last node in the phonem expression, then it has to be a end state
                else if (i == phonems.Count - 1)
                {
                    for (int j = 0; j < possible_transitions.Count; j++)
                    {
                        if (!end_states.Exists(x => x == possible_transitions[j].second_state))
                        {
                            possible_transitions.RemoveAt(j);
                            j--;
                        }
                    }
                    // The first state has to be the same as the second state of the previous transition
                    for (int j = 0; j < possible_transitions.Count; j++)
                    {
                        if (!prev_transitions_states.Exists(x => x.second_state == possible_transitions[j].first_state))
                        {
                            possible_transitions.RemoveAt(j);
                            j--;
                        }
                    }
                }
                // Else, the transition has to be connected to the last one
                else
                {
                    for (int j = 0; j < possible_transitions.Count; j++)
                    {
                        if (!prev_transitions_states.Exists(x => x.second_state == possible_transitions[j].first_state))
                        {
                            possible_transitions.RemoveAt(j);
                            j--;
                        }
                    }
                }

                // Checking if nothing is left in possible_transitions           
                if (possible_transitions.Count == 0)
                {
                    return false;
                }
                // The candidates kept at this position become the frontier that the next position
                // must link to.
                prev_transitions_states.Clear();
                for (int j = 0; j < possible_transitions.Count; j++)
                {
                    prev_transitions_states.Add(new Transition(possible_transitions[j].first_state, possible_transitions[j].second_state, possible_transitions[j].letter, possible_transitions[j].time));
                }
            }
            // Reached only when every position kept at least one candidate, which ends in an end
            // state.
            return true;
        }

        /// <summary>
        /// Checks wether the automaton is able to generate the expressions given the list of transitions. This function can be used to generate all the possible walks from a set of given letters than can be traced just moving the head seamlessly
        /// </summary>
        /// <param name="walk"></param>
        /// <returns></returns>
        public bool Check_Expression(List<Transition> walk)
        {
            List<string> phonems = new List<string>();
            List<string> times = new List<string>();
            for (int i = 0; i < walk.Count; i++)
            {
                phonems.Add(walk[i].letter);
                // Uses ToString as well, so the times match the string comparison of the other
                // overload.
                times.Add(walk[i].time.ToString());
            }
            return Check_Expression(phonems, times);
        }

        #region Random creation methods
        /// <summary>
        /// Creates a random automaton of states declared in the parameters including the states, the start and end states, the alphabet and a number of transitions. The creator function starts with a random seed and it will not create a timed automaton. The creator function will be looped in the number of times and arguments declared in random_creation_bound
        /// </summary>
        /// <param name="states"></param>
        /// <param name="start_states"></param>
        /// <param name="end_states"></param>
        /// <param name="transitions"></param>
        /// <param name="alphabet"></param>
        /// <param name="random_creation_bound"></param>
        public void Create_Random(uint states, uint start_states, uint end_states, uint transitions, List<string> alphabet, int random_creation_bound)
        {
            Clear(); // We clear all current data
            timed = false; // the automaton to create is untimed
            // For a uint, states <= 0 means states == 0. Zero start or end states are not rejected
            // here, so Check will then fail.
            if (states <= 0 || alphabet.Count == 0) return; // at least one state to draw from, and the alphabet must contain at least one element
            for (int i = 0; i < states; i++)
            {
                this.states.Add("q" + i);
            }
            
            while (this.start_states.Count < start_states)
            {
                // Picks are added directly and may repeat, so the count reaches the target even
                // when start_states is larger than states. For example, 3 states and 5 start
                // states give 5 entries with repeats.
                this.start_states.Add(this.states[rand.Next(0, this.states.Count)]);
            }
            
            while (this.end_states.Count < end_states)
            {
                this.end_states.Add(this.states[rand.Next(0, this.states.Count)]);
            }

            int j = 0;
            // Each pair of states can hold only one transition, so n states allow at most n*n
            // transitions. The bound stops the loop when the target cannot be reached, for example
            // a target of 10 with 3 states.
            while (this.transitions.Count < transitions && j < random_creation_bound)
            {
                Add_Transition(this.states[rand.Next(0, this.states.Count)],
                               this.states[rand.Next(0, this.states.Count)],
                               alphabet[rand.Next(0, alphabet.Count)]);
                j++;
            }

        }

        /// <summary>
        /// Creates a random timed automaton of states declared in the parameters including the states, the start and end states, the alphabet and a number of timed transitions. The creator function starts with a random seed and it will create a timed automaton. The creator function will be looped in the number of times and arguments declared in random_creation_bound
        /// </summary>
        /// <param name="states"></param>
        /// <param name="start_states"></param>
        /// <param name="end_states"></param>
        /// <param name="transitions"></param>
        /// <param name="alphabet"></param>
        /// <param name="minTime"></param>
        /// <param name="maxTime"></param>
        /// <param name="random_creation_bound"></param>
        public void Create_Random(uint states, uint start_states, uint end_states, uint transitions, List<string> alphabet, double minTime, double maxTime, int random_creation_bound)
        {
            Clear(); // We clear all current data
            timed = true; // the automaton to create is timed
            // With any count at zero or an empty alphabet, the automaton is left cleared and
            // marked as timed.
            if (states <= 0 || start_states <= 0 || end_states <= 0 || transitions <= 0 || alphabet.Count == 0) return; // The minimum structure required is done
            
            for (int i = 0; i < states; i++)
            {
                Add_State("q" + i);
            }
            int j = 0;

            // Add_Start_State ignores repeats, so this loop needs the bound. When start_states is
            // larger than states, the loop ends after random_creation_bound attempts and leaves
            // fewer start states than asked for.
            while (this.start_states.Count < start_states && j < random_creation_bound)
            {
                Add_Start_State(this.states[rand.Next(0, this.states.Count)]);
                j++;
            }

            j = 0;
            while (this.end_states.Count < end_states && j < random_creation_bound)
            {
                Add_End_State(this.states[rand.Next(0, this.states.Count)]);
                j++;
            }

            j = 0;
            while (this.transitions.Count < transitions && j < random_creation_bound)
            {
                Add_Transition(this.states[rand.Next(0, this.states.Count)],
                               this.states[rand.Next(0, this.states.Count)],
                               alphabet[rand.Next(0, alphabet.Count)],
                               minTime, maxTime);
                j++;
            }

        }

        /// <summary>
        /// Creates random timed automatons for a given bound of creations until a non-trivial automaton is found, with states declared in the parameters including the states, the start and end states, the alphabet and a number of timed transitions. The creator function starts with a random seed and it will create a timed automaton
        /// </summary>
        /// <param name="states"></param>
        /// <param name="start_states"></param>
        /// <param name="end_states"></param>
        /// <param name="transitions"></param>
        /// <param name="alphabet"></param>
        /// <param name="minTime"></param>
        /// <param name="maxTime"></param>
        /// <param name="random_creation_bound"></param>
        public void Create_Random_and_Check(uint states, uint start_states, uint end_states, uint transitions, List<string> alphabet, double minTime, double maxTime, int random_creation_bound)
        { 
            // Simple loop
            for (int i = 0; i < random_creation_bound; i++)
            {
                // random_creation_bound caps both the number of attempts and each inner loop. If
                // no attempt passes Check, the last generated automaton is kept, not cleared.
                Create_Random(states, start_states, end_states, transitions, alphabet, minTime, maxTime, random_creation_bound);
                if (Check()) return;
            }
        }


        /// <summary>
        /// Creates random untimed automatons for a given bound of creations until a non-trivial automaton is found, with states declared in the parameters including the states, the start and end states, the alphabet and a number of transitions. The creator function starts with a random seed and it will not create a timed automaton
        /// </summary>
        /// <param name="states"></param>
        /// <param name="start_states"></param>
        /// <param name="end_states"></param>
        /// <param name="transitions"></param>
        /// <param name="alphabet"></param>
        /// <param name="random_creation_bound"></param>
        public void Create_Random_and_Check(uint states, uint start_states, uint end_states, uint transitions, List<string> alphabet, int random_creation_bound)
        {
            // Simple loop
            for (int i = 0; i < random_creation_bound; i++)
            {
                // If no attempt passes Check, the last untimed automaton generated is kept.
                Create_Random(states, start_states, end_states, transitions, alphabet, random_creation_bound);
                if (Check()) return;
            }
        }
        #endregion

        #region Random walk methods
        /// <summary>
        /// Performs a random walk trough the automaton from any of the start states until reaching any end state, with a default bound for the iterations = 100. Returns a list of transitions which represents the walk
        /// </summary>
        /// <returns></returns>
        public List<Transition> RandomWalk()
        {
            return RandomWalk(100);
        }

        /// <summary>
        /// Performs a random walk trough the automaton from any of the start states until reaching any end state. Returns a list of transitions which represents the walk
        /// </summary>
        /// <returns></returns>
        public List<Transition> RandomWalk(int safety_bound)
        {
            int i = 0;
            List<Transition> possible_transitions;
            List<Transition> walk = new List<Transition>();

            string current_state;
            if (start_states.Count > 0)
            {
                // The start state is picked uniformly among the start states. With none, an empty
                // walk is returned at once.
                current_state = start_states[rand.Next(0, start_states.Count)];
            }
            else return walk;      
            while (i < safety_bound)
            {
                // Every transition leaving the current state is equally likely to be chosen.
                possible_transitions = transitions.FindAll(x => x.first_state == current_state);
                // A state with no outgoing transition is a dead end, and the whole walk is thrown
                // away. An empty list always means no walk was found, never an empty word.
                if (possible_transitions.Count == 0) return new List<Transition>();
                walk.Add(possible_transitions[rand.Next(0, possible_transitions.Count)]);
                if (end_states.Find(x => x == walk[walk.Count - 1].second_state) != null)
                {
                    for (int j = 0; j < transitions.Count; j++)
                    {
                        // At an end state the walk stops with probability 1 - 0.5^n, where n is
                        // the total number of transitions, so it may also carry on past the end
                        // state. With 4 transitions it stops 15 times in 16; if it carries on, it
                        // keeps walking from that state.
                        if (rand.NextDouble() > 0.5) return walk;
                    }
                }
                else if (i > safety_bound)
                {
                    return new List<Transition>();
                }
                // The walk goes on from the state the last transition reached.
                current_state = walk[walk.Count - 1].second_state;
                i++;
            }
            // The walk took safety_bound steps without stopping at an end state, so it counts as
            // not halting. A returned walk therefore never holds more than safety_bound
            // transitions.
            return new List<Transition>();
        }
        #endregion

        #region XML Serialization methods

        /// <summary>
        /// Converts the walk to a training stimulus for the experiment by concatenating the phonems. All the phonems follow exactly the time required by their associated transition
        /// </summary>
        /// <param name="walk">The list of transitions that compose the walk</param>
        /// <param name="introtime">The interval of time between the loader screen and the beginning of the stimulus</param>
        /// <param name="aftertime">The time the loader screen presence before loading the next stimulus</param>
        /// <returns></returns>
        public static string WalkToXML_Timed_Training(List<Transition> walk, double introtime, double aftertime)
        {
            string xml = "<Stimulus introtime=\"" + introtime + "\" aftertime=\"" + aftertime + "\" training=\"true\">";
            for (int i = 0; i < walk.Count; i++)
            {
                // One Phonem element for each transition, each carrying that transition's own
                // time.
                xml += "<Phonem time=\"" + walk[i].time + "\">";
                xml += walk[i].letter;
                xml += "</Phonem>";
            }
            xml += "</Stimulus>";
            return xml;
        }

        /// <summary>
        /// Converts the walk to a training stimulus for the experiment by concatenating the phonems. All the phonems follow the defined untimed interval
        /// </summary>
        /// <param name="walk">The list of transitions that compose the walk</param>
        /// <param name="introtime">The interval of time between the loader screen and the beginning of the stimulus</param>
        /// <param name="aftertime">The time the loader screen presence before loading the next stimulus</param>
        /// <param name="time">The interval of time for the untimed phonems</param>
        /// <returns></returns>
        public static string WalkToXML_Untimed_Training(List<Transition> walk, double introtime, double aftertime, double time)
        {
            string xml = "<Stimulus introtime=\"" + introtime + "\" aftertime=\"" + aftertime + "\" training=\"true\">";
            // Every letter of the walk goes into one Phonem element with a single time. For
            // example, letters "ba" and "di" give one element holding "badi".
            xml += "<Phonem time=\"" + time + "\">";
            for (int i = 0; i < walk.Count; i++)
            {
                xml += walk[i].letter;
            }
            xml += "</Phonem>";
            xml += "</Stimulus>";
            return xml;
        }

        /// <summary>
        /// Converts the walk to a timed testing stimulus for the experiment by concatenating the phonems. All the phonems follow exactly the time required by their associated transition
        /// </summary>
        /// <param name="walk">The list of transitions that compose the walk</param>
        /// <param name="introtime">The interval of time between the loader screen and the beginning of the stimulus</param>
        /// <param name="aftertime">The time the loader screen presence before loading the next stimulus</param>
        /// <param name="valid">Flag that indicates the walk is following the rules of the automaton (true) or a mutated version missing the rules (false)</param>
        /// <param name="reason">Is a string indicating why the mutation cannot follow the rules of the automaton</param>
        /// <returns></returns>
        public static string WalkToXML_Timed_Testing(List<Transition> walk, double introtime, double aftertime, bool valid, string reason)
        {
            // bool.ToString gives "True" or "False", and ToLower turns these into the "true" and
            // "false" used in the XML.
            string xml = "<Stimulus introtime=\"" + introtime + "\" aftertime=\"" + aftertime + "\" training=\"false\" valid=\"" + valid.ToString().ToLower() + "\" reason=\"" + reason + "\">";
            for (int i = 0; i < walk.Count; i++)
            {
                xml += "<Phonem time=\"" + walk[i].time + "\">";
                xml += walk[i].letter;
                xml += "</Phonem>";
            }
            xml += "</Stimulus>";
            return xml;
        }

        /// <summary>
        /// Converts the walk to a untimed testing stimulus for the experiment by concatenating the phonems. All the phonems follow the defined untimed interval
        /// </summary>
        /// <param name="walk">The list of transitions that compose the walk</param>
        /// <param name="introtime">The interval of time between the loader screen and the beginning of the stimulus</param>
        /// <param name="aftertime">The time the loader screen presence before loading the next stimulus</param>
        /// <param name="valid">Flag that indicates the walk is following the rules of the automaton (true) or a mutated version missing the rules (false)</param>
        /// <returns></returns>
        public static string WalkToXML_Untimed_Testing(List<Transition> walk, double introtime, double aftertime, double time, bool valid)
        {
            string xml = "<Stimulus introtime=\"" + introtime + "\" aftertime=\"" + aftertime + "\" training=\"false\" valid=\"" + valid.ToString().ToLower() + "\">";
            xml += "<Phonem time=\"" + time + "\">";
            for (int i = 0; i < walk.Count; i++)
            {
                xml += walk[i].letter;
            }
            xml += "</Phonem>";
            xml += "</Stimulus>";
            return xml;
        }

        /// <summary>
        /// Writes a serialization file containing the structure of the automaton
        /// </summary>
        /// <param name="path"></param>
        public void Serialize(string path)
        {
            // A null or empty path leaves nothing written and raises no error.
            if (path == "" || path == null) return;
            StreamWriter serializer = new StreamWriter(path);
            // Element and attribute names here must match the ones Deserialize looks for.
            serializer.Write("<Automaton timed=\"" + timed.ToString().ToLower() + "\">");

            serializer.Write("<States>");
            for (int i = 0; i < states.Count; i++)
            {
                serializer.Write("<State>");
                serializer.Write(states[i]);
                serializer.Write("</State>");
            }
            serializer.Write("</States>");
            serializer.Write("<StartStates>");
            for (int i = 0; i < start_states.Count; i++)
            {
                serializer.Write("<StartState>");
                serializer.Write(start_states[i]);
                serializer.Write("</StartState>");
            }
            serializer.Write("</StartStates>");
            serializer.Write("<EndStates>");
            for (int i = 0; i < end_states.Count; i++)
            {
                serializer.Write("<EndState>");
                serializer.Write(end_states[i]);
                serializer.Write("</EndState>");
            }
            serializer.Write("</EndStates>");
            serializer.Write("<Transitions>");
            for (int i = 0; i < transitions.Count; i++)
            {
                serializer.Write("<Transition");

                serializer.Write(" first_state=\"");
                serializer.Write(transitions[i].first_state);
                serializer.Write("\"");

                serializer.Write(" second_state=\"");
                serializer.Write(transitions[i].second_state);
                serializer.Write("\"");

                serializer.Write(" time=\"");
                // The time is written with the current culture's formatting, which Deserialize
                // parses back with Double.Parse.
                serializer.Write(transitions[i].time);
                serializer.Write("\"");

                serializer.Write(">");

                serializer.Write(transitions[i].letter);

                serializer.Write("</Transition>");
            }
            serializer.Write("</Transitions>");
            serializer.Write("</Automaton>");
            serializer.Close();
        }

        /// <summary>
        /// Reads a serialized automaton and rebuilds its structure
        /// </summary>
        /// <param name="path"></param>
        public void Deserialize(string path)
        {
            XmlTextReader deserializer = new XmlTextReader(path);
            // With no resolver, external entities and DTDs referenced by the file are not fetched.
            deserializer.XmlResolver = null;
            // Clear runs first, so the file replaces the current content. Clear sets timed to
            // true, and the Automaton attribute then overrides it. stimulus_time is not touched.
            Clear();
            try
            {
                while (deserializer.Read())
                {
                    if (deserializer.Name == "Automaton" && deserializer.NodeType == XmlNodeType.Element)
                    {
                        // Serialize writes the flag in lower case, and Boolean.Parse accepts it in
                        // any case.
                        timed = Boolean.Parse(deserializer.GetAttribute("timed"));
                    }
                    if (deserializer.Name == "State" && deserializer.NodeType == XmlNodeType.Element)
                    {
                        // Moves to the text node inside the element, whose Value is the state
                        // name.
                        deserializer.Read();
                        states.Add(deserializer.Value);
                    }
                    if (deserializer.Name == "StartState" && deserializer.NodeType == XmlNodeType.Element)
                    {
                        deserializer.Read();
                        start_states.Add(deserializer.Value);
                    }
                    if (deserializer.Name == "EndState" && deserializer.NodeType == XmlNodeType.Element)
                    {
                        deserializer.Read();
                        end_states.Add(deserializer.Value);
                    }
                    if (deserializer.Name == "Transition" && deserializer.NodeType == XmlNodeType.Element)
                    {
                        string firststate = deserializer.GetAttribute("first_state");
                        string secondstate = deserializer.GetAttribute("second_state");
                        string timestring = deserializer.GetAttribute("time");
                        deserializer.Read();
                        string letter = deserializer.Value;
                        // Transitions are added directly, without the duplicate check or the state
                        // checks of Add_Transition. The file is kept as written, and Check is what
                        // shows any inconsistency.
                        transitions.Add(new Transition(firststate, secondstate, letter, Double.Parse(timestring)));
                    }
                }
            }
            finally
            {
                deserializer.Close();
            }
            // The direct adds above do not rebuild the alphabet, so it is built once here.
            MakeAlphabet();
        }
        #endregion

    }
}
