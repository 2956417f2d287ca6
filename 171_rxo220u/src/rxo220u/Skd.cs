/*
 * Twenty-six members whose first letter tracks arity. Every t-member takes no arguments, every
 * B-member takes one, and the four e-members each take two ints.
 */
namespace rxo220u
{
    internal interface Skd
    {
        void tL();
        void ts();
        void BH(bool input);
        void By(string input);
        void Ba(string input);
        SZQ[] tW();
        clp<string, string> tD();
        /// <summary>
        /// BN and Bo are the only members here that both take and return a string.
        /// </summary>
        string BN(string input);
        string tI();
        void Be(string input);
        /// <summary>
        /// tH and ty are the only int-returning members; Sku has a matching pair in tr and tv.
        /// </summary>
        int tH();
        int ty();
        string Bo(string input);
        string ta();
        string tN();
        void Br(int input);
        void Bv(int input);
        void Bu(string input);
        void Bk(string input);
        void BM(string input);
        void BJ(string input);
        void te();
        void eJ(int input1, int input2);
        void eF(int input1, int input2);
        void ec(int input1, int input2);
        void eB(int input1, int input2);

    }
}
