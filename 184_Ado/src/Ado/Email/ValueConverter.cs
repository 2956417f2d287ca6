/*
 * Converts a string value in two steps: vaultFormatter.lu parses it using the stored type code and
 * scale, and dbFormatter.ic renders the parsed value back to a string. The constructor calls
 * Se(true) on both formatters before they are used.
 */
#region Using Directives
using System;
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class ValueConverter
	{
		private ValueFormatter dbFormatter;

		private ValueFormatter vaultFormatter;

		private int dataType;

		private int scale;
		public ValueConverter(ValueFormatter theDb, ValueFormatter theVault, int type, int aers)
		{
			dbFormatter = theDb;
			dbFormatter.Se(true);
			vaultFormatter = theVault;
			vaultFormatter.Se(true);
			dataType = type;
			scale = aers;
		}
		public string Convert(string timeValue)
		{
			object vault = vaultFormatter.lu(timeValue, dataType, scale);
			string db = dbFormatter.ic(vault);
			return db;
		}
	}
}
