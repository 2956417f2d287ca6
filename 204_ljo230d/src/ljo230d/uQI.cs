/*
 * Keyed contract: Rn takes a key and a value, XD returns a TValue for a key, AW and AX return
 * value and key collections, and Clear takes nothing.
 */
using IL4374;using System.Collections.Generic;using System.Runtime.InteropServices;
namespace ljo230d{internal interface uQI<TKey,TValue>{
void Rn(TKey p0,TValue p1);TValue XD(TKey p0);ICollection<TValue>AW();ICollection<TKey>AX();void Clear();}}
