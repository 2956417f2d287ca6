/*
 * Supplies one shared factory for ConnectorException objects and a table of message templates that
 * are consulted when a message is localized. CreateError passes the static Instance, an exception
 * type, a template and its arguments to gpq.n and returns the exception it gets back. Localize
 * swaps in a table entry only when the tag equals gpq.X and the looked-up text passes the kV
 * check. In every other case it returns the caller's default template. Every table entry maps a
 * template to an identical string, so a hit yields the same text as the default.
 */
namespace ExcelOnline.Settings
{
	/// <summary>
	/// Exception factory.
	/// </summary>
	internal class ErrorMessages : gLm
	{
        private ColumnIndexMap<string, string> messageMap = null;

        /// <summary>
        /// Builds the exception without throwing it, so callers write throw
        /// ErrorMessages.CreateError(...), as RangeAddress does when a range ends in a colon.
        /// </summary>
        public static ConnectorException CreateError(string exceptionType, string template, params object[] @params)
        {
            ConnectorException ex = gpq.n(Instance, exceptionType, template, @params);
            return ex;
        }

        /// <summary>
        /// ctor.
        /// </summary>
        protected internal ErrorMessages()
		{
            // Localize passes the whole default template as the lookup key, so each key is the
            // full template text with its {0} and {1} placeholders included.
            messageMap = new ColumnIndexMap<string, string>();
            messageMap.n("Column {0} is required", "Column {0} is required");
            messageMap.n("[{0}] statement with range is not supported", "[{0}] statement with range is not supported");
            messageMap.n("[{0}] column is required in the WHERE clause in order to perform this operation", "[{0}] column is required in the WHERE clause in order to perform this operation");
            messageMap.n("Operator {0} not supported", "Operator {0} not supported");
            messageMap.n("The range format was invalid. Use the format A1:C4 to specify a range.", "The range format was invalid. Use the format A1:C4 to specify a range.");
            messageMap.n("Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range", "Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range");
            messageMap.n("A worksheet could not be found that matches the definition of the define table [{0}]", "A worksheet could not be found that matches the definition of the define table [{0}]");
            messageMap.n("No columns exist on this worksheet.", "No columns exist on this worksheet.");
            messageMap.n("[{0}] parameter must be an integer greater than 0", "[{0}] parameter must be an integer greater than 0");
            messageMap.n("[{0}] statement supports only equal(=) operator.", "[{0}] statement supports only equal(=) operator.");
            messageMap.n("Invalid [{0}] property value", "Invalid [{0}] property value");
            messageMap.n("'{0}' statement is not supported.", "'{0}' statement is not supported.");
            messageMap.n("ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}", "ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}");
            messageMap.n("ID out of range. ID must be an integer greater than {0}", "ID out of range. ID must be an integer greater than {0}");
	            messageMap.n("[{0}] parameter is required to perform this operation.", "[{0}] parameter is required to perform this operation.");
	            messageMap.n("[Id] column must be an integer value greater than [{0}] when header connection property is set to true.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to true.");
	            messageMap.n("[Id] column must be an integer value greater than [{0}] when header connection property is set to false.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to false.");
	            messageMap.n("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.");
		}

		public string Localize(string excTag, string defaultMessageTemplate)
		{
			string msgTem = defaultMessageTemplate;
			// Only a tag equal to gpq.X triggers a table lookup. A null excTag throws
			// NullReferenceException here, because Equals is called on it.
			if (excTag.Equals(gpq.X))
			{
				string alt = messageMap.E(defaultMessageTemplate);
				// When the looked-up text fails the kV check, msgTem keeps the caller's default
				// template.
				if (!ValueHelper.kV(alt))
				{
					msgTem = alt;
				}
			}
			return msgTem;
		}

		/// <summary>
		/// The singleton instance.
		/// </summary>
		public static ErrorMessages Instance = new ErrorMessages();
	}
}
