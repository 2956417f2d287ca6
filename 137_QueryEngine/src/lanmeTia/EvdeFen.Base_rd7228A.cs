/*
 * Represents an N-tuple of target entries named "IN(targets)", whose checks mostly defer to its
 * parent chain or its keys.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
namespace lanmeTia 
{
    /*
    * This class is an N-Tuple of entries
    * 
    * Mainly used for IN (...) filtering.
    */
    internal sealed class MaD : MpX
    {
        public MaD(MrV target) : base("IN(targets)", target, true)
        {
        }

        /// <summary>
        /// Returns null as soon as an element is not an Mpe, or MHF.I rejects its cY().N() against
        /// serializer.N(). Otherwise the array holds each element's Mw() in enumeration order.
        /// </summary>
        public kIa[] B(kHl serializer)
        {
            var values = new kIa[dV()];

            var index = 0;
            using (var entries = U())
            {
                while (entries.MoveNext())
                {
                    var entry = entries.Current as Mpe;
                    if (entry == null || !MHF.I(entry.cY().N(), serializer.N()))
                    {
                        return null;
                    }

                    values[index++] = entry.Mw();
                }
            }

            return values;
        }

        public override bool rL()
        {
            return true;
        }

        /// <summary>
        /// Climbs ru() to the topmost node. If this node is itself the top the answer is false;
        /// otherwise the top node decides.
        /// </summary>
        public override bool re()
        {
            MrV root = this;
            while (root.ru() != null)
            {
                root = root.ru();
            }

            var result = (object)root != this && root.re();
            return result;
        }


        public override bool rc()
        {
            using (var keys = rs().U())
            {
                while (keys.MoveNext())
                {
                    if (keys.Current.rc())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override MpC @do(bool flag)
        {
            // With more than one element the result is a fresh MpF; with one or none, the base
            // decides.
            MpC result = dV() > 1 ? new MpF() : base.@do(flag);
            return result;
        }
    }
}
