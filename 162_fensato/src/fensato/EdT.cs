using System.Runtime.CompilerServices;



namespace fensato

{
    /// <summary>
    /// The decoded form of a set. The elements are kept in wire order.
    /// </summary>
    internal sealed class EdT : DecodedValue
    {

        public object[] e;



        public EdT(int size)
        {

            e = new object[size];

        }

    }

}
