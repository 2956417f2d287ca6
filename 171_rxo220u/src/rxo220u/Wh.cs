namespace rxo220u
{
    internal interface Wh
    {
        void sa(string input);
        void sN(string input);
        /// <summary>
        /// Member for member and in the same order, these signatures match ctl's.
        /// </summary>
        void D(string input1, string input2, string input3, bool input4);
        void se(string input);
        void ss(int input1, string input2);
        void sW(string input1, string[] input2);
        void so(string input);
        void sr(string input);
        void sv(string input);
        void sD(string input1, string input2);
        void I(string input1, string input2, string input3, bool input4);
        void sI(string input1, string input2);

    }
}
