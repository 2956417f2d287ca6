/*
 * Holds one shared error-message instance. GetMessage replaces a message with a registered
 * override, but only for the default locale. CreateError builds queue errors through
 * LocaleSettings using that instance.
 */
using System;
using System.Data.Common;
using System.Resources;
using System.Security.Permissions;

namespace ConnectionProperties
{
	/* The static error handling class. */
	internal class ErrorMessages2 : ErrorMessageBase
	{
		public static ErrorMessages2 Instance = new ErrorMessages2();
		private ContextVariables<string, string> messageOverrides = null;
		protected internal ErrorMessages2()
		{
			messageOverrides = new ContextVariables<string, string>();
			messageOverrides.Add("Column {0} is required", "");
		}

		public string GetMessage(string language, string message)
		{
			string c = message;
			if (language.Equals(LocaleSettings.DefaultLocale))
			{
				string e = messageOverrides.Get(message);
				// An override that is null or empty leaves the original message in place.
				if (!PropertyNameValidator.IsNullOrEmpty(e))
				{
					c = e;
				}
			}
			
			return c;
		}
		
		public static QueueException CreateError(string code, string message, params object[] args)
		{
			return LocaleSettings.BuildError(Instance, code, message, args);
		}
	}
}
