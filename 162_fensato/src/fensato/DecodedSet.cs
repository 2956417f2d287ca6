/*
 * Holds decoded set elements in a public array e sized at construction.
 */
using System.Runtime.CompilerServices;



namespace fensato

{
    internal sealed class DecodedSet : DecodedValue
    {

        public object[] e;



        public DecodedSet(int size)
        {

            e = new object[size];

        }

    }

}
