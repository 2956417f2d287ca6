using System;

namespace cia160o
{
    /// <summary>
    /// Holds the vector item setting and helpers for event templates and field maps.
    /// </summary>
    internal class Fbj
    {
        /// <summary>
        /// When true, records carry vector values and a key index instead of plain attributes.
        /// </summary>
        private bool useVectorItems = false;
        
        public Fbj()
        {

        }
        
        protected internal void q(bool c) {
        	useVectorItems = c;
        }
        
        protected internal bool h() {
            bool result = useVectorItems;
            return result;
        }

		/// <summary>
		/// Creates a <see cref="FhG`2"/> that contains the fields from the specified
		/// <see cref="FhG`2"/> as lowercase keys. The value of a field is
		/// stored as the value of a new field with a lowercase key.
		/// </summary>
		/// <param name="c">The <see cref="FhG`2"/> to generate field keys for.
		/// </param>
		/// <returns>A <see cref="FhG`2"/> that contains the fields of the specified
		/// <see cref="FhG`2"/> with lowercase keys.</returns>
		protected internal static FhG<string, FOq> P(FhG<string, FOq> c)
		{
			// Keys that differ only in case end up as one key; the later value wins, going by the
			// order the keys come back.
			FhG<string, FOq> lowered = new FhG<string, FOq>();
			Fhq keys = c.w();
			while (keys.ot())
			{
				string key = (string)keys.oI();
				lowered.n(key.ToLower(), c.s(key));
			}
			FhG<string, FOq> result;
			result = lowered;
			return result;
		}

		protected internal static FhG<string, Fhv<string>> s(FhG<string, Fhv<string>> c)
		{
			FhG<string, Fhv<string>> lowered = new FhG<string, Fhv<string>>();
			Fhq keys = c.w();
			while (keys.ot())
			{
				string key = (string)keys.oI();
				lowered.n(key.ToLower(), c.s(key));
			}
			FhG<string, Fhv<string>> result;
			result = lowered;
			return result;
		}

		/// <summary>
		/// Gets the current event template, keeping the key index when vector items are used.
		/// </summary>
		protected internal Fev L(Fce c, Fev d)
		{
			// The key index is taken from the previous template before it is replaced, so the new
			// template keeps the same key order.
			FhM keyIndex = null;
			Fev result;
			if (useVectorItems)
			{
				keyIndex = (FhM)d.GetKeyIndex();
			}
			// The previous template passed in is dropped; only its key index is carried over.
			d = c.ol();
			if (useVectorItems)
			{
				d.UseVectorItem(true);
				d.SetKeyIndex(keyIndex);
			}
			result = d;
			return result;
		}

		protected internal bool x(Fev c)
		{
			bool hasValues = false;
			// Which store is checked depends on the mode: vector values or the attribute list. A
			// record with neither returns false.
			if (useVectorItems)
			{
				FhO values = (FhO)c.GetValues();
				if (values.K() > 0)
				{
					hasValues = true;
				}
			}
			else
			{
				if (c.ListAttrs().Length > 0)
				{
					hasValues = true;
				}
			}
			bool result;
			result = hasValues;
			return result;
		}
    }
}
