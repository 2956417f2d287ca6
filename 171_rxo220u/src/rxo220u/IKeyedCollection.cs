namespace rxo220u
{
    using System.Collections.Generic;

    /// <summary>
    /// Declares its own Clear, so implementers of collection interfaces must not let it clash with
    /// ICollection.Clear.
    /// </summary>
    internal interface IKeyedCollection<cVh, cVn>
    {
        void HB(cVh input1, cVn input2);
        cVn re(cVh input);
        void Clear();
        ICollection<cVh> MH();
        ICollection<cVn> MI();
    }
}
