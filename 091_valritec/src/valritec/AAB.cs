using System;
namespace valritec
{
	/// <summary>
	/// This class is the implementation of the SPACE(repeatcount) primitive
	/// <para />&lt;rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='repeatcount' desc='The number of spaces.' required='true' /&gt;
	/// &lt;output desc='The string of spaces.'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAB : gh, gU
	{
		/// <summary>
		/// Descriptor text for SPACE.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args.Length != 1)
			{
				throw Fj.o(Any.Ql(this), "You must set one parameter.");
			}
			// Null input returns an empty string, not null.
			if (args[0] == null)
			{
				return "";
			}
			int count = 0;
			try
			{
				// Text that is not a number is ignored and leaves the count at 0, so the result is
				// empty.
				count = int.Parse(args[0]);
			}
			catch (Exception)
			{
			}
			string text = "";
			// A zero or negative count also gives an empty string.
			while (count > 0)
			{
				text += ' ';
				count--;
			}
			return text;
		}
	}
}
