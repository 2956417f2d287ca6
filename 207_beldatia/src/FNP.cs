/*
 * Holds a collect-mode flag that decides how rows are replaced and checked for content, plus
 * static helpers that rebuild string-keyed maps with lowercased keys. K sets the flag and W reads
 * it. Both e and s branch on the flag, so K(true) has to be called before them to get the
 * collect-mode behaviour.
 */
using System;

namespace beldatia
{
    class FNP
    {
        /// <summary>
        /// Starts false, so e and s take their plain branch until K(true) is called.
        /// </summary>
        private bool collectMode = false;

        public FNP()
        {
        }

        protected internal void K(bool value)
        {
            collectMode = value;
        }

        protected internal bool W()
        {
            bool result = collectMode;
            return result;
        }

        /// <summary>
        /// Walks the source keys through the FQv cursor and copies each value into a new map under
        /// key.ToLower(). Keys that differ only by case, such as "Name" and "NAME", land on the
        /// same lowercased key. The source map is not changed.
        /// </summary>
        protected internal static Fge<string, FgR> J(Fge<string, FgR> source)
        {
            Fge<string, FgR> lowered = new Fge<string, FgR>();
            FQv keys = source.J();
            while (keys.On())
            {
                string key = (string)keys.Og();
                lowered.y(key.ToLower(), source.W(key));
            }
            Fge<string, FgR> result;
            result = lowered;
            return result;
        }

        /// <summary>
        /// Same key lowering as J, for maps whose values are FQB&lt;string&gt; collections.
        /// </summary>
        protected internal static Fge<string, FQB<string>> G(Fge<string, FQB<string>> source)
        {
            Fge<string, FQB<string>> lowered = new Fge<string, FQB<string>>();
            FQv keys = source.J();
            while (keys.On())
            {
                string key = (string)keys.Og();
                lowered.y(key.ToLower(), source.W(key));
            }
            Fge<string, FQB<string>> result;
            result = lowered;
            return result;
        }

        /// <summary>
        /// Always returns a fresh row from context.jc(). In collect mode the values read from the
        /// incoming row's Oi() are set on the new row after Oq(true). Otherwise the incoming row is
        /// never read.
        /// </summary>
        protected internal FuB e(Fhj context, FuB row)
        {
            FgF values = null;
            FuB result;
            Boolean skip = !collectMode;
            if (!skip)
            {
                values = (FgF)row.Oi();
            }
            row = context.jc();
            skip = !collectMode;
            if (!skip)
            {
                row.Oq(true);
                row.Oa(values);
            }
            result = row;
            return result;
        }
        /// <summary>
        /// In collect mode, returns true when the FQx from OY() has y() above zero. Otherwise,
        /// returns true when Ok() has a positive length. A count of zero gives false either way.
        /// </summary>
        protected internal Boolean s(FuB row)
        {
            Boolean hasData = false;
            FQx items;
            Boolean result;
            Boolean skip = !collectMode;
            if (!skip)
            {
                items = (FQx)row.OY();
                skip = items.y() <= 0;
                if (!skip)
                {
                    hasData = true;
                }
            }
            else
            {
                skip = row.Ok().Length <= 0;
                if (!skip)
                {
                    hasData = true;
                }
            }
            result = hasData;
            return result;
        }
    }
}
