/*
 * Paged reader contract: advance pages, read the current token, the rows and the page result, get
 * the row source and any error, and Close.
 */
namespace QueryEngine {
	using System;

	internal interface IReadableRecord {
		void Close();
		bool AdvancePage();
		string CurrentToken();
		QueryEngine.ItemList<QueryEngine.IDocumentNode> ReadRows();
		QueryEngine.ItemList<QueryEngine.IDocumentNode> GetPageResult();
		QueryEngine.ColumnMetadataCollection GetRowSource();
		System.Exception GetError();
	}
}
