/*
 * An exception that carries a string code and a detail text besides its message; the s, i, o
 * accessors and the setter s(string) read and change those values.
 */
using System;

namespace rro150C{
	
	/// <summary>
	/// Summary description for CodedException.
	/// </summary>
	class CodedException : Exception{

		private string		code;
		/// <summary>
		/// Unless the third constructor supplies detail, it is built as code + " -- " + message;
		/// for example code "rsb:item" and message "bad" give "rsb:item -- bad", and a null code
		/// gives " -- bad".
		/// </summary>
		private string		detail = null;
		
		public CodedException(string code,string message) : base(message){
			this.code = code;
			detail = (code == null ? "" : code) + " -- " + message;
		}
		public CodedException(string code,string message,Exception inner) : base(message,inner){
			this.code = code;
			detail = (code == null ? "" : code) + " -- " + message;
		}
		/// <summary>
		/// Takes detail exactly as given, with no code prefix.
		/// </summary>
		public CodedException(string code,string message,string detail) : base(message){
			this.code = code;
			this.detail = detail;
		}
		public string s(){
			return Message;
		}
		public string i(){
			return detail;
		}
		public void s(string value){
			detail = value;
		}
		public string o(){
			return code;
		}
		
		internal static int[] U;
	}
}
