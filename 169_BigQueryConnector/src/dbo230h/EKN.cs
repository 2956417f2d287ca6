/*
 * Translates connector error message templates and builds exceptions from them. g returns the
 * table entry only when the language equals NY.m and the entry is not empty. For any other
 * language, or a message that is not in the table, it returns the input unchanged. E passes the
 * shared instance q, the language, the template and the format arguments to NY.H, which yields the
 * PP.
 */
using dbo230h;
using System;

namespace dbo230h
{
	internal class EKN : S
	{
		public static EKN q = new EKN();

		private hlD<string, string> translations = null;

		protected internal EKN()
		{
			translations = new hlD<string, string>();
			translations.k("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");
			translations.k("The operation '{0}' is not supported for Google BigQuery.", "操作'{0}'は、Google BigQueryでサポートされていません。");
			translations.k("Invalid data type '{0}' found in Google BigQuery response.", "Google BigQueryの応答に無効なデータ型'{0}'が存在します。");
			// Several entries map to identical English text, so g returns those messages
			// unchanged.
			translations.k("Cannot insert records when QueryPassthrough is set to true.", "Cannot insert records when QueryPassthrough is set to true.");
			translations.k("Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.", "Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.");
			translations.k("Deleting the specified row is not supported.", "Deleting the specified row is not supported.");
			translations.k("It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", "It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.");
		}

		public string g(string language, string message)
		{
			string text = message;
			if (language.Equals(NY.m))
			{
				string translated = translations.k(message);
				if (!aa.SZ(translated))
				{
					text = translated;
				}
			}
			return text;
		}

		public static PP E(string language, string message, params object[] args)
		{
			return NY.H(q, language, message, args);
		}
	}
}
