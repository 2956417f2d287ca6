/*
 * Builds the errors that the request handlers throw. The shared Instance acts as the resource
 * provider that MessageFormatter consults when formatting a code, message and arguments.
 * LocalizeMessage substitutes text only for the default language.
 */
using System;

namespace QuickBooksAdapter
{
	class QueryErrorFactory : IResourceProvider
	{
		public static QueryErrorFactory Instance = new QueryErrorFactory();
		
		/// <summary>
		/// Private and filled by no method in this class, so a lookup finds no override and the
		/// message comes back as given.
		/// </summary>
		private KeyValueMap<string, string> messages = null;
		protected internal QueryErrorFactory()
		{ 
			messages = new KeyValueMap<string, string>();
		} 
		
		public string LocalizeMessage(string language, string message)
		{   
			string result = message;
			if(language.Equals(MessageFormatter.DefaultLanguage))
			{       
				string localized = messages.Get(message);
				if(!StringHelper2.IsNullOrEmpty(localized))
				{   
					result = localized;
				}   
			}   
			   
			return result;
		}
		
		/// <summary>
		/// Returns the exception rather than throwing it, so callers write "throw
		/// QueryErrorFactory.CreateBadRequest(...)".
		/// </summary>
		public static QbException CreateBadRequest(string code, string message, params object[] args)
		{   
			return MessageFormatter.CreateException(QueryErrorFactory.Instance, code, message, args);
		}   
		
		/// <summary>
		/// Wraps the same formatted exception in a ProcessingException.
		/// </summary>
		public static ProcessingException CreateServiceError(string code, string message, params object[] args)
		{   
			return new ProcessingException(MessageFormatter.CreateException(QueryErrorFactory.Instance, code, message, args));
		}
	}
}
