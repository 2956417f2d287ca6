/*
 * Five void methods. WJ takes four ints, tW and tD one int each, sa five mixed arguments including
 * an object, and oH an int and a string.
 */
namespace rxo220u
{
    internal interface WYl
    {
        void WJ(int input1, int input2, int input3, int input4);
        void tW(int input);
        void tD(int input);
        void sa(int input1, int input2, object input3, string input4, string input5);
        void oH(int input1, string input2);

    }
}
