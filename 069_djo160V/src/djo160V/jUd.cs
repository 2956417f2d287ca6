/*
 * Parses text into int, long and bool values. Each method trims whitespace first and reports bad
 * input as a jii error tagged "rsb:StrFormat" that carries the original text.
 */
namespace djo160V {
    internal class jUd
    {
		/*******
		* MÉTODOS DE AJUDA A INTERPRETAÇÃO DE VALORES
		*/
		
		public static int H(string text)
		{
			// Null text gives 0 rather than an error. Anything Int32.Parse rejects, including an
			// overflow such as "3000000000", is rethrown as jii.
			int result;
			if (text == null)
			{
				result = 0;
			}
			else
			{
				try
				{
					result = System.Int32.Parse(text.Trim());
				}
				catch (System.Exception)
				{
					throw new djo160V.jii("rsb:StrFormat", "Error parsing integer value [" + text + "]");
				}
			}
			return result;
		}
		
		public static System.Int64 d(string text)
		{
			// Follows the same rules as H but with 64 bits, so " 3000000000 " parses to
			// 3000000000.
			System.Int64 result;
			if (text == null)
			{
				result = 0;
			}
			else
			{
				try
				{
					result = System.Int64.Parse(text.Trim());
				}
				catch (System.Exception)
				{
					throw new djo160V.jii("rsb:StrFormat", "Error parsing long value [" + text + "]");
				}
			}
			return result;
		}
		
		public static bool a(string text)
		{
			// Null or empty text gives false. Other text must trim to 1, yes, true, 0, no or
			// false, with the words matched case-insensitively.
			bool result;
			if (text == null || text.Length <= 0)
			{
				result = false;
			}
			else
			{
				// Whitespace-only text trims to empty here and throws, unlike "". For example, "
				// YES " is true and "2" throws.
				text = text.Trim();
				if (text.Equals("1") || text.ToLower().Equals("yes") || text.ToLower().Equals("true"))
				{
					result = true;
				}
				else
				{
					if (text.Equals("0") || text.ToLower().Equals("no") || text.ToLower().Equals("false"))
					{
						result = false;
					}
					else
					{
						throw new djo160V.jii("rsb:StrFormat", "Error parsing boolean value [" + text + "]");
					}
				}
			}
			return result;
		}

	}
}
