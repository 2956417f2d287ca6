using System;

namespace ConnectionProperties
{
	interface IResultSet
	{
		void Open();

		bool IsOpen();

		string GetMessage();

		ElementList<IStringList> GetRows();

		ElementList<IStringList> GetErrors();

		ColumnMetadataSet GetStatus();
		/// <summary>
		/// Fully qualified as System.Exception even though the file imports System.
		/// </summary>
		System.Exception GetException();
    }
}
