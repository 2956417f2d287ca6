/*
 * Builds NetSuite exceptions that carry numeric codes, and looks up localized text for error
 * messages. A static constructor creates one shared instance, whose constructor fills a
 * translations table with English messages; Format hands that instance to LocaleSetup.s. The
 * static factories map a code to a default English message through GetDefaultMessage. They then
 * search an inner-exception chain for the first INetSuiteErrorInfo and copy its vS and vn values
 * into the new NetSuiteException as kind and SQL state.
 */
using System;
using System.Data.CData.NetSuite;
using System.Data.Common;


namespace NetSuiteConnector
{
	internal class NetSuiteErrors : MessageProviderBase
	{
	
		/// <summary>
		/// Shared instance passed by Format, created once by the static constructor.
		/// </summary>
		private static NetSuiteErrors instance;
		
		static NetSuiteErrors() 
		{
			instance = new NetSuiteErrors();
		}
		
		/// <summary>
		/// Filled in the constructor with one J call per English message, and read back in
		/// GetLocalizedText through w.
		/// </summary>
		LookupTable<string, string> translations = null;
		
		public NetSuiteErrors()
		{
			translations = new LookupTable<string, string>();
			translations.J("More restrictions were provided than the requested schema ('{0}') supports.", "TBD" );
			translations.J("The command could not be executed within the specified timeout.", "TBD" );
			translations.J("The connection is already open.", "TBD" );
			translations.J("Cannot execute a command on a closed connection.", "TBD" );
			translations.J("You must specify a connection object before executing the command.", "TBD" );
			translations.J("Cannot read a closed data reader.", "TBD" );
			translations.J("Cannot access values on result set without calling Read() at least once.", "TBD" );
			translations.J("Cannot read past the last record in the result set.", "TBD" );
			translations.J("This method or property cannot be called on Null values.", "TBD" );
			translations.J("The specified command cannot be executed when offline.", "TBD" );
			translations.J("", "TBD" );
			translations.J("A connection must be opened before it can be tested.", "TBD" );
			translations.J("Invalid attempt to call NextResult when reader is closed.", "TBD" );
			translations.J("The requested collection ({0}) is not defined.", "TBD" );
			translations.J("The provider does not support bytes type now.", "TBD" );		
			translations.J("Invalid parameters.", "TBD" );
		}

		/// <summary>
		/// Maps a code to its English message: for example, 301 gives the Read() reminder. Code 500
		/// and any unlisted code give an empty string.
		/// </summary>
		private static String GetDefaultMessage(int code) 
		{
			String message;
				switch (code) 
				{
				  case 101:
				    message = "The command could not be executed within the specified timeout."; break;
				  case 200:
				    message = "The connection is already open."; break;
				  case 201:
				    message = "Cannot execute a command on a closed connection."; break;
				  case 240:
				    message = "You must specify a connection object before executing the command."; break;
				  case 300:
				    message = "Cannot read a closed data reader."; break;
				  case 301:
				    message = "Cannot access values on result set without calling Read() at least once."; break;
				  case 302:
				    message = "Cannot read past the last record in the result set."; break;
				  case 401:
				    message = "This method or property cannot be called on Null values."; break;
				  case 450:
				    message = "The specified command cannot be executed when offline."; break;
				  case 500:
				    message = ""; break;
				  default:
				    message = ""; break;
				}
	
				return message;
		}
	
		/// <summary>
		/// Starts at exception itself and walks the InnerException chain, stopping at the first
		/// INetSuiteErrorInfo; if none is found, kind stays 0 and SQL state stays empty. The result
		/// always uses code 500 and reuses exception.Message, so exception must not be null.
		/// </summary>
		public static Exception WrapException(Exception exception)
		{
			int kind = 0;
			string sqlState = "";
			Exception current = exception;
			Exception result;
			while (current != null)
			{
				if (current is INetSuiteErrorInfo)
				{
					kind = ((INetSuiteErrorInfo)current).vS();
					sqlState = ((INetSuiteErrorInfo)current).vn();
					break;
				}
				current = current.InnerException;
			}
	
			result = new NetSuiteException(500, kind, sqlState, exception.Message, exception);
			return result;
		}
		/// <summary>
		/// Returns text unchanged unless locale equals LocaleSetup.X and w returns a non-null value
		/// for it.
		/// </summary>
		public string GetLocalizedText(string locale, string text)
		{
			string localized = text;
			if (locale.Equals(LocaleSetup.X))
			{
				String translated = translations.w(text);
				if (translated != null)
					localized = translated;	
			}
	
			String result = localized;
	
			return result;
		}

		public static string Format(string format, params object[] args) 
		{
		  String result = LocaleSetup.s(instance, format, args);
		  return result;
		}

		/// <summary>
		/// Joins the default message and the caller's text with "--": code 200 with "x" ends up as
		/// "[200] The connection is already open.--x". An unlisted code gives just "--x". Only
		/// args[0] is used, as the inner exception when it is an Exception.
		/// </summary>
		public static DbException CreateDbException(int code, string message, params object[] args) 
		{
		  DbException result = CreateNetSuiteException(code, GetDefaultMessage (code) + "--" + message, args != null && args.Length > 0 ? args[0] as Exception : null );
		  return result;
		}
		
		public static NetSuiteException CreateExceptionFromCode(int code) 
		{
		  NetSuiteException result = CreateNetSuiteException (code, GetDefaultMessage (code), null);
		  return result;
		}
		
		public static NetSuiteException CreateExceptionWithText(int code, string message) 
		{
		  NetSuiteException result = CreateNetSuiteException (code, message, null);
		  return result;
		}
		
		/// <summary>
		/// Unlike WrapException, the search for kind and SQL state starts at innerException rather
		/// than at an outer exception, and the code comes from the caller.
		/// </summary>
		public static NetSuiteException CreateNetSuiteException(int code, string message, Exception innerException) 
		{
		  int kind = 0;
		  string sqlState = "";
		
		  for (Exception exception = innerException; exception != null; exception = exception.InnerException) 
		  {
		    if (exception is INetSuiteErrorInfo) 
		    {
		      kind = (exception as INetSuiteErrorInfo).vS();
		      sqlState = (exception as INetSuiteErrorInfo).vn();
		      break;
		    }
		  }
		
		  NetSuiteException result = new NetSuiteException(code, kind, sqlState, message, innerException);
		  return result;
		}
	
	
	}
} // end of namespace root declaration
