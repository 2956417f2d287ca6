namespace Formatters
{
	using System;
	
	/// <summary>
	/// Returns ifupper only when every letter is uppercase and there is at least one letter. Digits
	/// and spaces are skipped.
	/// </summary>
	internal class IsUpperFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'" + ">" + "<ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			string ifupper = (((((b != null && b.Length > 0)))) ? (b[0]) : ("true"));
			string ifnotupper = (((((b != null && b.Length > 1)))) ? (b[1]) : ("false"));
			
			// When this check fails, ifnotupper is returned before the loop runs.
			if (!(((!HttpUtil.To(a)))))
			{
				return ifnotupper;
			}
			
			bool hasLetter = false;
			for (int i = 0; i < a.Length; i++)
			{
				// The loop stops at the first letter that is not uppercase; the space in "AB C" is
				// skipped.
				if (!(char.IsLetter(a[i])))
				{
					continue;
				}
				hasLetter = true;
				if (!(char.IsUpper(a[i])))
				{
					return ifnotupper;
				}
			}
			
			return hasLetter ? ifupper : ifnotupper;
		}
	}
}
