/*
 * JZV builds RSBExceptions through EE.M with the shared instance H. Its method s returns the
 * registered translation of an exception text only when errorCode equals EE.s and LA.Gh rejects
 * the translation; otherwise it returns the text itself.
 */
using MelmeTro;
using System;

namespace dwo240f
{
    internal class JZV : W {
		public static MelmeTro.RSBException U(string code, string message, params object[] args) {
			RSBException result = EE.M(H, code, message, args);
			return result;
		}
		
		private DPL<string, string> messages;
		
        /// <summary>
        /// H is built once by the private constructor, so the message table is filled a single
        /// time.
        /// </summary>
        public static JZV H = new JZV();

		private JZV() {
			messages = new DPL<string, string> ();
			
			messages.e("Column {0} is required", "");
			messages.e("Operator {0} not supported", "");
			messages.e("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
			messages.e("When specifying the {0} you should also specify a search term.", "");
		}
		
		public string s(String errorCode, String exception) {
			string message = exception;
			var isKnown = errorCode.Equals(EE.s); 
			
			if (isKnown)
			{
			   string translated = messages.S(exception);
			   
			   if (!LA.Gh(translated))
			   {
					message = translated;	   
			   }
			}
			
			return message;
		}
    }
}
