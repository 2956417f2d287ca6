namespace Formatters
{
	using System;
	
	/// <summary>
	/// Returns ifupper only when every character is uppercase. Digits and spaces make the result
	/// ifnotupper.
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
			
			for (int i = 0; i < a.Length; i++)
			{
				// The loop stops at the first non-uppercase character, for example at the space in
				// "AB C".
				if (!(char.IsUpper(a[i])))
				{
					return ifnotupper;
				}
			}
			
			return ifupper;
		}
	}
}
