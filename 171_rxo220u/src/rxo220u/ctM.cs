/*
 * Extends ctn with eight members over string arguments. DQ returns a ctp array for three strings,
 * yB returns a bool, and yt and ug return strings.
 */
namespace rxo220u
{
    internal interface ctM : ctn
    {
        void DP(string input1, string input2, string input3);
        void yF(string input1, string input2);
        void yc(string input1, string input2);
        ctp[] DQ(string input1, string input2, string input3);
        bool yB(string input1, string input2);
        string yt(string input1, string input2);
        string ug(string input);
        void Dg(string input1, string input2, string input3);

    }
}
