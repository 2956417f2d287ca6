/*
 * Void callbacks for created, deleted, changed and renamed paths, plus errors.
 */
namespace QueryRewriting {
	internal interface IFileNotifier
	{
		void OnCreated(string path);

		void OnDeleted(string path);

		void OnError(int code, string description);

		void OnChanged(string path);

		void OnRenamed(string path);
	}
}
