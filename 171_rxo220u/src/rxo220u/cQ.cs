/*
 * Nine void methods whose first six match cY's six in order: string-int-string, string-int-bool
 * array, string-bytes-bool, two string-int-string forms, and a single string.
 */
namespace rxo220u
{
    internal interface cQ
    {
        void v(string input1, int input2, string input3);
        void u(string input1, int input2, bool[] inputArray);
        void k(string input1, byte[] input2, bool input3);
        void M(string input1, int input2, string input3);
        void J(string input1, int input2, string input3);
        void M(string input);
        void D(string input1, byte[] input2, string input3, string input4, string input5, bool[] inputArray);
        /// <summary>
        /// s is the widest member here, taking three strings, then an int array and three string
        /// arrays.
        /// </summary>
        void s(string input1, string input2, string input3, int[] input4, string[] input5, string[] input6, string[] input7);
        void c(string input1, string input2);

    }
}
