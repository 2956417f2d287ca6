namespace Formatters
{
	using System;
	
	/// <summary>
	/// Returns iflower only when every letter is lowercase and there is at least one letter. Digits,
	/// spaces and punctuation are skipped.
	/// </summary>
	internal class IsLowerFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'" + ">" + "<ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' /><input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' /><output desc='The string true/false or iflower/ifnotlower as described.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{			
			string iflower = (((((b != null && b.Length > 0)))) ? (b[0]) : ("true"));
			string ifnotlower = (((((b != null && b.Length > 1)))) ? (b[1]) : ("false"));
			
			// When this check on the attribute value fails, ifnotlower is returned without
			// scanning.
			if (!(((!HttpUtil.To(a)))))
			{
				return ifnotlower;
			}
			
			// The loop stops at the first letter that is not lowercase; the "1" in "ab1" is
			// skipped.
			bool hasLetter = false;
			for (int i = 0; i < a.Length; i++)
			{
				if (!(char.IsLetter(a[i])))
				{
					continue;
				}
				hasLetter = true;
				if (!(char.IsLower(a[i])))
				{
					return ifnotlower;
				}
			}
			
			return hasLetter ? iflower : ifnotlower;
		}
	}
}
