/*
 * Readable record that also exposes its current page.
 */
namespace QueryEngine {
	internal interface IPageSource : QueryEngine.IReadableRecord {
		QueryEngine.IBatchInfo CurrentPage();
	}

}
