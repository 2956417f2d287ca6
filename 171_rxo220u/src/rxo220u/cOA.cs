/*
 * Twenty-five members over strings, a Hashtable and an ArrayList. MH, ND, My, NI and Iy each come
 * as overload pairs whose first argument is either a string or an int.
 */
using System.Collections;


namespace rxo220u
{
    internal interface cOA
    {
        string MI(string input);
        void NW(string input1, string input2);
        void MN(string input);
        /// <summary>
        /// Me takes another cOA, so one instance can be handed to another of the same type.
        /// </summary>
        void Me(cOA input);
        void Mo(bool input);
        bool Fy();
        /// <summary>
        /// Fa returns and Mr takes a Hashtable, and FN and Mv do the same for an ArrayList; these
        /// are the only non-generic collection members.
        /// </summary>
        Hashtable Fa();
        void Mr(Hashtable input);
        ArrayList FN();
        void Mv(ArrayList input);
        int Mu(string input);
        void NH(string input1, string input2);
        void Ny(string input1, ArrayList input2);
        string MH(string input);
        string MH(int input);
        string ND(string input1, int input2);
        string ND(int input1, int input2);
        int My(string input);
        int My(int input);
        string[] FH();
        string[] Ma(string input);
        void NI(string input1, string input2);
        void NI(int input1, string input2);
        void Iy(string input1, string input2, int input3);
        void Iy(int input1, string input2, int input3);

    }
}
