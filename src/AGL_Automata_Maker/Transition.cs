using System;

namespace AGL_Automata_Maker
{
    /// <summary>
    /// A transition of the automaton: from a first state to a second state, labelled with a letter/phonem. A timed transition lasts time ms, an untimed one has time -1
    /// </summary>
    [Serializable]
    public class Transition
    {
        /// <summary>
        /// The departing state
        /// </summary>
        public string first_state;
        /// <summary>
        /// The arrival state
        /// </summary>
        public string second_state;
        /// <summary>
        /// The letter/phonem that allows the transition
        /// </summary>
        public string letter;
        /// <summary>
        /// The time expressed in ms which is required to perform the transition, -1 when untimed
        /// </summary>
        public double time;

        /// <summary>
        /// Creates a timed transition
        /// </summary>
        /// <param name="first_state">The departing state</param>
        /// <param name="second_state">The arrival state</param>
        /// <param name="letter">The letter/phonem that allows the transition</param>
        /// <param name="time">The time expressed in ms which is required to perform the transition</param>
        public Transition(string first_state, string second_state, string letter, double time)
        {
            this.first_state = first_state;
            this.second_state = second_state;
            this.letter = letter;
            this.time = time;
        }

        /// <summary>
        /// Creates an untimed transition, with time -1
        /// </summary>
        /// <param name="first_state">The departing state</param>
        /// <param name="second_state">The arrival state</param>
        /// <param name="letter">The letter/phonem that allows the transition</param>
        public Transition(string first_state, string second_state, string letter) : this(first_state, second_state, letter, -1)
        {
        }

        /// <summary>
        /// The transition as the main window lists it, e.g. q0 -> q1 : BA (250 ms)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string text = first_state + " -> " + second_state + " : " + letter;
            if (time >= 0)
                text += " (" + time + " ms)";
            return text;
        }
    }
}
