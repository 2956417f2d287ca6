/*
 * Resolves message text for error keys and builds error exceptions. Join returns the stored
 * translation for a key only when the language equals MessageFormatter.DefaultLanguage and that
 * translation is nonempty; otherwise it returns the key itself. CreateException builds an error
 * record that uses the shared Default instance to resolve its message, then wraps the record.
 */
using System;
namespace QueryRewriting
{
	internal class ErrorResources : ITextJoiner
	{
		public static ErrorResources Default;
		
		static ErrorResources()
		{
			Default = new ErrorResources();
		}
		private PropertyDictionary<string, string> translations = null;

		protected internal ErrorResources()
		{
			translations = new PropertyDictionary<string, string>();
		}

		public string Join(string language, string key)
		{
			string result = key;
			if (language.Equals(MessageFormatter.DefaultLanguage))
			{
				string translated = translations.Get(key);
				if (!StringUtil2.IsNullOrEmpty(translated))
				{
					result = translated;
				}
			}
			return result;
		}

		public static LogException CreateException(ErrorCode source, int code, string format, params object[] args)
		{
			EvdeFen.Sql.ErrorRecord record = new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithSource(source).WithCode(code).WithResourceMessage(Default, format, args).Complete();
			return ExceptionConverter.WrapRecord(record);
		}
	}
}
