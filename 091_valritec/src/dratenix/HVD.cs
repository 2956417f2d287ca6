namespace dratenix
{
    internal class HQZ : HQA
    {
        public HQZ(int v, string msg) : base(v, msg)
        {
            
        }
    }

    internal class HVD : HQA
    {
        /// <summary>
        /// Passes only zero to the base constructor, with no message argument.
        /// </summary>
        public HVD() : base(0)
        {

        }

        public HVD(int i, string msg) : base(i, msg)
        {

        }

        /// <summary>
        /// Forwards just the message, so the number comes from whichever base overload matches.
        /// </summary>
        public HVD(string msg) : base(msg)
        {

        }
    }
}
