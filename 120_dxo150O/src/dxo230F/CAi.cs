/*
 * Builds a QUOTENAME-style quoted identifier. Cp accepts one or two arguments and picks the
 * delimiter from the optional second one. It then wraps the first argument in an opening and a
 * closing delimiter, doubling each delimiter character found inside it, while ob returns the fixed
 * metadata string.
 */
namespace dxo230F {
///<summary>
///Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.
///</summary>
internal class CAi : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		string text;
		char quote_char;
		dxo230F.kke builder;
		int index;
		char char_to_check;
		string result;
		 bool flag = args.Length >= 1;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"At least one parameter is required.");
		 }
		 flag = args.Length <= 2;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set two parameters.");
		 }
		 // A null or empty text, or one longer than 128 characters, gives null rather than an
		 // error; exactly 128 characters is still accepted.
		 flag = args[0] != null && args[0].Length > 0 && !(args[0].Length > 128);
		 if (!flag) {
			 result = null;
		 }
		 else {
			 text = args[0];
		 // Only the first character of the second argument counts; a missing, null or empty second
		 // argument falls back to brackets.
		 flag = args.Length > 1 && args[1] != null && args[1].Length > 0;
		 if (!flag) {
			 quote_char = ']';
		 }
		 else {
			 quote_char = args[1][0];
		 }
		 // '[' and ']' both select bracket mode, where '[' opens, ']' closes and only ']' is
		 // doubled inside the text.
		 flag = !(quote_char == '[');
		 if (!flag) {
			 quote_char = ']';
		 }
		 builder = new dxo230F.kke();
		 flag = !(quote_char == ']');
		 if (!flag) {
			 builder.TV('[');
		 }
		 else {
			 builder.TV(quote_char);
		 }
		 // For example, a]b in bracket mode gives [a]]b], and a"b with a double quote as delimiter
		 // gives "a""b".
		 for (index = 0; index < text.Length; index++) {
			 char_to_check = text[index];
			 flag = !(char_to_check == quote_char);
			 if (!flag) {
				 builder.TV(char_to_check).TV(char_to_check);
			 }
			 else {
				 builder.TV(char_to_check);
			 }
			 }
			 builder.TV(quote_char);
			 result = builder.ToString();
		 }
		 return result;
	}
}
}
