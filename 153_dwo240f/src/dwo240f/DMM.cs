using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMM : DMq, MelmeTro.RSBFormatter
	{

		/// <summary>
		/// Help entry for ASCII. It returns the numeric code of the first character.
		/// </summary>
		public string Info()
		{
			string info = "<rsb:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></rsb:info>";
			return info;
		}




		/// <summary>
		/// No argument, or a null or empty argument, returns "0". Otherwise the result is the UTF-16 code of
		/// the first char, so "A" gives "65".
		/// </summary>
		public override string Mr(string[] cnt)
		{
			if (cnt.Length <= 0 || string.IsNullOrEmpty(cnt[0])) {
				return 0.ToString();
			}

			var charAt = cnt[0][0];
			var cmpVal = (int) charAt;
			return cmpVal.ToString();
		}
	}
	
}
