namespace rxo220u
{
    using System.Text;

    /// <summary>
    /// Fourteen parameterless members return a bool, then ints, longs, floats and doubles. JJ
    /// returns a byte array for an int, and Nk returns a string for an int and an Encoding.
    /// </summary>
    internal interface SpM
    {
        bool FQ();
        int Fg();
        int FX();
        int FZ();
        int cL();
        long cs();
        float cW();
        double cD();
        int cI();
        int cH();
        int cy();
        long ca();
        float cN();
        double ce();
        byte[] JJ(int input);
        string Nk(int input, Encoding input2);

    }
}
