/*
 * Extends IApiSession with path callbacks for entries, renames, copies, listing items and transfer
 * items. OnListItem carries the most fields, including size, owner, permissions, checksum, and
 * directory and hidden flags.
 */
namespace QueryRewriting {
	internal interface IPathSource : IApiSession, IDriveConfigurable
	{
		void OnEntry(string path, string name, string type, string time);

		void OnRename(string oldName, string newName);

		void OnListItem(string path, string name, string type, long size, string created, string modified, string owner, string permissions, string checksum, bool isDirectory, bool isHidden);

		void OnCopied(string source, string target);

		void OnTransferItem(int direction, string localPath, string remotePath, long size, string type, string modified, string checksum);
	}
}
