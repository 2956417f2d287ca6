/*
 * Holds the Japanese catalog for query-validation messages and uses the same lookup as
 * GoogleErrorMessages. Its three keys all map to an empty string, so LocalizeMessage returns the
 * table text only when yv does not flag that value.
 */
namespace QueryEngine
{
	using System;

	internal class GoogleQueryMessages : ErrorCatalogBase
	{
		private SynchronizedTable<string, string> messages = null;

		protected internal GoogleQueryMessages()
		{
			this.messages = new SynchronizedTable<string, string>();
			this.messages.Swap("Column {0} is required", "");
			this.messages.Swap("Operator {0} not supported", "");
			this.messages.Swap("The query field is not specified. When selecting files/folders without an ID, a query or a name to search by is required.", "");
		}

		/// <summary>
		/// culture must not be null; any culture other than JapaneseCulture returns message
		/// unchanged.
		/// </summary>
		public string LocalizeMessage(string culture, string message)
		{
			string localized = message;

			if (culture.Equals(QueryEngine.Localization.JapaneseCulture))
			{
				string text = this.messages.GetItem(message);

				if (!QueryEngine.StringUtil.yv(text))
				{
					localized = text;
				}
			}

			string resource = localized;
			return resource;
		}

		/// <summary>
		/// Created when the type initializes, so the table is filled before first use.
		/// </summary>
		public static GoogleQueryMessages Instance = new QueryEngine.GoogleQueryMessages();
	}
}
