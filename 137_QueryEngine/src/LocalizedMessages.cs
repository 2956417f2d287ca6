/*
 * Builds message text and CdcException errors from message keys. Localize looks the key up in the
 * given ConfigBase only when a non-default language is set, then formats it with the arguments.
 * BuildError wraps that text, with any inner exception, in a CdcException, and CreateError does
 * the same with no inner exception.
 */
using System;
namespace QueryEngine {
	using QueryEngine;
	internal class LocalizedMessages {
		public static string DefaultLanguage = "en";
		public static string JapaneseLanguage = "jp";
		static string currentLanguage = DefaultLanguage;
		public static void SetLanguage(string language) {
			bool lockTaken = false;
			string lockObject = null;
			bool  flag;
			try {
				System.Threading.Monitor.Enter(lockObject = currentLanguage,ref lockTaken);
				currentLanguage = language;
			} finally {
				flag = !lockTaken;
				if (!flag) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		static string FormatMessage(string format,object[] args) {
			string text = "";
			string result;
			bool flag = StringUtil.wF(format);
			if (!flag) {
				text = string.Format(format,args);
			}
			result = text;
			return result;
		}
		public static string Localize(ConfigBase messages,string key,object[] args) {
			string text = key;
			string result;
			// With no messages or with the default language, the key itself is the text, so it
			// must also serve as the default message or format string.
			bool flag = !(messages==null || currentLanguage.Equals(DefaultLanguage));
			if (flag) {
				text = messages.yD(currentLanguage,text);
			}
			// args must not be null; an empty array skips formatting, leaving any braces in the
			// text as they are.
			flag = args.Length > 0;
			if (flag) {
				text = FormatMessage(text,args);
			}
			result = text;
			return result;
		}
		public static CdcException CreateError(ConfigBase messages,string number,string key,object[] args) {
			CdcException error = BuildError(messages,number,key,null,args);
			return error;
		}
		public static CdcException BuildError(ConfigBase messages,string number,string key,Exception inner,object[] args) {
			string message = Localize(messages,key,args);
			CdcException error = new CdcException(number,message,inner);
			CdcException result;
			bool flag = !(inner==null);
			if (flag) {
				error.M(StringUtil.jp(inner));
			}
			result = error;
			return result;
		}
	}
}
