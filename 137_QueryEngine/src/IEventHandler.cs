/*
 * Extends IArchiveEvents with an indexed list of names.
 */
namespace QueryEngine {
	internal interface IEventHandler : QueryEngine.IArchiveEvents {
		void OnList(int index, string[] names);
	}
}
