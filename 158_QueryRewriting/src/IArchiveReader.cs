/*
 * Open takes a path, mode and options; GetEntry looks up by name plus index.
 */
namespace QueryRewriting {
	internal interface IArchiveReader
	{
		void Open(string path, string mode, string options);

		ArchiveEntry GetEntry(string name, int index);
	}
}
