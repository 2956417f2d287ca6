/*
 * Sixteen members split by arity like Skd: t-members are parameterless, B-members take one
 * argument, and the four e-members take two ints.
 */
namespace rxo220u
{
    internal interface Sku
    {
        bool to();
        int tr();
        int tv();
        string BF(string input);
        string tu();
        string tk();
        void Bc(int input);
        void BB(int input);
        void Bt(string input);
        void BP(string input);
        void BQ(string input);
        void Bg(string input);
        void eQ(int input1, int input2);
        void eg(int input1, int input2);
        void eX(int input1, int input2);
        void eZ(int input1, int input2);

    }
}
