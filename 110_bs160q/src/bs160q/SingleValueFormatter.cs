/*
 * Base class that turns the array call into the single-value sQ. It rejects arrays with more than
 * one value, empty arrays and a null first value before the subclass runs.
 */
using System;

namespace bs160q
{
	internal abstract class SingleValueFormatter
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
				// Because of this check, subclasses never receive a null value, though they can
				// still receive an empty string.
				if (values.Length < 1 || values[0] == null)
				{
					throw new Lva(LBL.gV(this), "The attribute does not exist. This formatter cannot be called with nonexistent attributes.");
				}
				fromAttribute = this.sQ(values[0], parameters);
			}
			catch (Exception ex)
			{
				throw new Lva(LBL.gV(this), LBL.gM(ex));
			}
			return fromAttribute;
		}
	}
}
