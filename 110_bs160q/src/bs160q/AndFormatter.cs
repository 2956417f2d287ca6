/*
 * Returns "true" or "false" for the logical AND of the attribute and one required parameter. Each
 * side is tested with LBL.z, and every failure path gives "false" rather than an exception.
 */
using System;

namespace bs160q
{
	internal class AndFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				"and",
				"(value)]' desc='Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary AND of the two inputs.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			// This check sits outside the try blocks, so a missing parameter raises Lva instead of
			// producing "false".
			if (parameters.Length < 1)
			{
				throw new Lva(LBL.gV(this), "You must provide one parameter.");
			}
			try
			{
				// The parameter is tested only if the attribute passes, and any exception thrown
				// by LBL.z counts as false.
				if (!LBL.z(value, false))
				{
					return "false";
				}
			}
			catch (Exception)
			{
				return "false";
			}
			try
			{
				if (!LBL.z(parameters[0], false))
				{
					return "false";
				}
			}
			catch (Exception)
			{
				return "false";
			}
			return "true";
		}
	}
}
