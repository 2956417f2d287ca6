using System;

using MelmeTro;

namespace dwo240f
{
	/*  <remarks> "[rss:attr | isless(value[, ifless][, ifnotless])] 
	    Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise."
	    </remarks>
	*/

	internal class JBr : JEP, RSBFormatter
  	{
		/// <summary> Obtains human-readable information about the formatter. </summary>
		public String Info()
		{
			String info = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'>"
+"<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"
+"<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />"
+"<input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  />"
+"<input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' />"
+"<output desc='The string true/false or ifless/ifnotless as described.'/>"
+"</rsb:info>"; return info;
		}

		/// <summary> Formats the input string with a series of transformations. </summary>
		/// <remarks> This method takes a sequence of formatters to apply to the input. It sequentially applies each formatter to the input passing in the extra arguments listed after it. </remarks>
		/// <param name="input"> The input string. </param>
		/// <param name="args"> The formatter parameters; the first parameter is the value, optionally followed by the ifless and ifnotless return text. </param>
		/// <returns> The formatted string. </returns>
		public override String Format(String input, params String[] args)
		{
			// A null args array counts as zero parameters, so the call fails with the exception
			// below instead of a null dereference.
			int length = (args == null ? 0 : args.Length);
			if (length < 1) throw new RSBException(LA.hn(this), "You must set one parameter.");
			// The optional return texts fall back to the literal strings true and false when not
			// supplied.
			String ifLess = (args != null && args.Length > 1) ? args[1] : "true";
			String ifNotLess = (args != null && args.Length > 2) ? args[2] : "false";
			// Both sides are converted through the same helper with the same fallback, so a
			// non-numeric side is compared as that fallback value rather than rejected.
			Lf left = JLP.U(input, Lf.s);
			Lf right = JLP.U(args[0], Lf.s);
			// Only a strictly negative comparison selects ifLess; equal values return ifNotLess.
			String retval = left.l(right) < 0 ? ifLess : ifNotLess;
			return retval;
		}
	}
}
