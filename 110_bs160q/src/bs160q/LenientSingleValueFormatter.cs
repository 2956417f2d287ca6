/*
 * Base class that turns the array call into the single-value sQ. Exactly one value is required,
 * but unlike SingleValueFormatter a null value is passed through to the subclass.
 */
using System;

namespace bs160q
{
	internal abstract class LenientSingleValueFormatter
	{
		public abstract string sQ(string value, string[] parameters);

		public string sQ(string[] values, string[] parameters)
		{
			string fromAttribute;
			try
			{
				if (values.Length > 1)
				{
					throw new Lva(LBL.gV(this), "This formatter accepts only single valued attributes.");
				}
				if (values.Length < 1)
				{
					throw new Lva(LBL.gV(this), "Attribute value is required.");
				}
				fromAttribute = this.sQ(values[0], parameters);
			}
			catch (Exception ex)
			{
				// Every exception, including the Lva instances thrown above and any thrown by the
				// subclass, is rethrown as a new Lva built from LBL.gV(this) and LBL.gM(ex).
				throw new Lva(LBL.gV(this), LBL.gM(ex));
			}
			return fromAttribute;
		}
	}
}
