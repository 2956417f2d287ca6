using System;
namespace valritec
{
	/// <summary>
	/// This primitve is an implementation of the UPPER(character_expression) primitive
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='character_expression' desc='The character expression.' required='true' /&gt;
	/// &lt;output desc='The string in uppercase.'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAo : gh, gU
	{
		/// <summary>
		/// Descriptor text for UPPER.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args.Length != 1)
			{
				throw Fj.o("upper", "You must set one parameter.");
			}
			// Null input stays null.
			if (args[0] == null)
			{
				return null;
			}
			// ToUpper() follows the current culture's casing rules.
			return args[0].ToUpper();
		}
	}
}
