/*
 * Container-and-path storage contract. Read and write return System.IO streams, while GetEtag and
 * GetLength take only a path.
 */
namespace QueryRewriting {
	internal interface IFileAccess
	{
		System.IO.Stream OpenRead(string container, string path, bool buffered);

		System.IO.Stream OpenWrite(string container, string path, bool buffered);

		void Delete(string container, string path);

		void CreateContainer(string container);

		void DeleteContainer(string container);

		string GetEtag(string path);

		long GetLength(string path);
	}
}
