/*
 * Seven members. DB and Dt both return a Stream for two strings and a bool, uP returns a string
 * and uQ a long.
 */
namespace rxo220u
{
    using System.IO;

    internal interface ctn
    {
        Stream DB(string input1, string input2, bool input3);
        Stream Dt(string input1, string input2, bool input3);
        void yJ(string input1, string input2);
        void uB(string input);
        void ut(string input);
        string uP(string input);
        long uQ(string input);

    }
}
