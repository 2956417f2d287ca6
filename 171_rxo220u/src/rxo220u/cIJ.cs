/*
 * Seven members. DZ is overloaded three ways that differ only in whether the second argument is a
 * string array, a cOA or a string.
 */
namespace rxo220u
{
    internal interface cIJ
    {
        void uZ(string input);
        void DX(string input1, string input2, string input3);
        string DZ(string input1, string[] input2, string[] input3);
        string DZ(string input1, cOA input2, string[] input3);
        string DZ(string input1, string input2, string[] input3);
        /// <summary>
        /// kL returns a cOA for a string, and yg takes a string and a cOA.
        /// </summary>
        cOA kL(string input);
        void yg(string input1, cOA input2);

    }
}
