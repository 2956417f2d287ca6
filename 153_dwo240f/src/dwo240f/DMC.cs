using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMC : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></rsb:info>";
			return info;
		}


		public override string Mr(string[] cnt)
		{
			// No argument count is checked here; the whole array goes to LA.NZ as given, with an
			// empty string as its first argument.
			var tmp = LA.NZ ("", cnt);
			return tmp;
		}

        
	}
	
}
