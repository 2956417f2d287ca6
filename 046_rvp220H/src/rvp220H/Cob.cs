using System;
namespace rvp220H{
	internal sealed class Cob {
		/// <summary>
		/// Returns a string that escapes all JSON magic characters and characters that would normally 
		/// require a UTF escape code.
		/// </summary>
		/// <param name="str">String to escape.</param>
		/// <returns>a string that is JSON escaped.</returns>
		public static string J(string str){
			if(str == null) return str; ICu sb = new ICu(str.Length); u(str,sb);return sb.ToString();
		}
		/// <summary>
		/// Escape special characters in a JSON string.
		/// </summary>
		/// <param name="str">the string</param>
		/// <param name="sb">a buffer where the escaped string should be stored.</param>
		public static void u(string str, ICu sb){
			if(str == null || null == sb) return;
			for(int c = 0; c < str.Length; c++){
				char ch = str[c];
				if(ch == '\"') sb.sw("\\\"");
				else if(ch == '\n') sb.sw("\\n");
				else if(ch == '\r') sb.sw("\\r");
				else if(ch == '\t') sb.sw("\\t");
				else if(ch == '\b') sb.sw("\\b");
				else if(ch == '\f') sb.sw("\\f");
				else if(ch == '/') sb.sw("\\/");
				else if(ch == '\\') sb.sw("\\\\");
				else sb.sw(ch);
			}
		}
	}
}
