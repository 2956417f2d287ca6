/*
 * Generic key/value contract in which HB takes a key and a value, re returns a value for a key,
 * and MH and MI return the key and value collections.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface IKeyedCollection<TKey, TValue>
    {
        void HB(TKey input1, TValue input2);
        TValue re(TKey input);
        void Clear();
        ICollection<TKey> MH();
        ICollection<TValue> MI();
    }
}
