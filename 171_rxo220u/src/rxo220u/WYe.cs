/*
 * tH takes an object array, WF four ints, oa two ints and ty a bool.
 */
namespace rxo220u
{
    internal interface WYe
    {
        void tH(object[] inputArray);
        void WF(int input1, int input2, int input3, int input4);
        void oa(int input1, int input2);
        void ty(bool input);

    }
}
