/*
 * Holds a fixed message translation table and a shared instance X. h replaces a message with the
 * table's text only when locale equals DS.I, and c creates a Bu through DS.C with X.
 */
using System;

namespace dbo200c
{
	internal class THS : N
	{
		private fNL<string, string> translations;

		protected internal THS()
		{
            translations = new fNL<string, string>();
			// Several entries map a message to identical text, so for those messages h returns the
			// same text it was given.
			translations.L("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");
			translations.L("The operation '{0}' is not supported for Google BigQuery.", "操作'{0}'は、Google BigQueryでサポートされていません。");
			translations.L("Invalid data type '{0}' found in Google BigQuery response.", "Google BigQueryの応答に無効なデータ型'{0}'が存在します。");
			translations.L("Cannot insert records when QueryPassthrough is set to true.", "Cannot insert records when QueryPassthrough is set to true.");
			translations.L("Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.", "Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.");
			translations.L("DatasetId must either be set in the connection or specified as the schema of the table.", "DatasetId must either be set in the connection or specified as the schema of the table.");
			translations.L("Deleting the specified row is not supported.", "Deleting the specified row is not supported.");
			translations.L("It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", "It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.");
		}
        
        public string h(string locale, string message)
		{
			string text = message;
			if (locale.Equals(DS.I))
			{
				string translated = translations.E(message);
				// The looked-up text replaces message only when DZ.Kn returns false for it;
				// otherwise message is returned as given.
				if (!DZ.Kn(translated))
				{
					text = translated;
				}
			}
			return text;
		}

		public static Bu c(string locale, string message, params object[] args)
		{
			Bu result = DS.C(X, locale, message, args);
            return result;
		}

		/// <summary>
		/// Created once when the type is initialized and passed to DS.C by c.
		/// </summary>
		public static THS X = new THS();
	}
}
