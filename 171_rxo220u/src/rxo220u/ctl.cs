/*
 * Twelve void methods whose signatures match Wh's member for member in order: single strings,
 * three strings plus a bool, an int and a string, a string and a string array, and two strings.
 */
namespace rxo220u
{
    internal interface ctl
    {
        void uu(string input);
        void uk(string input);
        void sg(string input1, string input2, string input3, bool input4);
        void uM(string input);
        void yr(int input1, string input2);
        void yv(string input1, string[] input2);
        void uJ(string input);
        void uF(string input);
        void uc(string input);
        void yu(string input1, string input2);
        void sX(string input1, string input2, string input3, bool input4);
        void yk(string input1, string input2);

    }
}
