/*
 * Maps text to a state code: null, empty or "notset" give 0, true gives 1 and false gives 2. Text
 * that ParseBool rejects with a QbException gives 3. Formatting maps codes back to names, and any
 * code outside 0 to 2 is written as its number, so 3 becomes "3".
 */
namespace QuickBooksAdapter
{
	sealed class TriStateConverter
	{ 
		
		public static int ParseTriState(string text)
		{ 
			int state; 
			try 
			{ 
				if (StringHelper2.IsNullOrEmpty(text) || StringHelper2.EqualsIgnoreCase(text, "notset"))
				{
					state = 0; 
				} 
				else 
				{ 
					bool b = StringHelper2.ParseBool(text, false); 
					if (b) 
					{ 
						state = 1; 
					} 
					else 
					{ 
						state = 2; 
					} 
				}
			} 
			catch (QbException) 
			{ 
				state = 3; 
			} 
			return state; 
		}

		public static string FormatTriState(int state)
		{ 
			string text; 
			if (state == 0) 
			{ 
				text = "NotSet"; 
			} 
			else if (state == 1)
			{ 
				text = "True"; 
			} 
			else if (state == 2) 
			{ 
				text = "False"; 
			} 
			else 
			{ 
				text = "" + state;
			} 
			return text; 
		}
	}
}
