/*
 * Void file-command contract covering directories, uploads, downloads, renames, deletes,
 * permissions and raw coded commands. Upload and Download mirror each other, and both take a mode
 * string and an overwrite flag.
 */
namespace QueryRewriting {
	internal interface IFileOperations
	{
		void CreateDirectory(string path);

		void RemoveDirectory(string path);

		void Upload(string localPath, string remotePath, string mode, bool overwrite);

		void DeleteFile(string path);

		void SendCommand(int code, string command);

		void SetPermissions(string path, string[] permissions);

		void ChangeDirectory(string path);

		void ListDirectory(string path);

		void Touch(string path);

		void Rename(string from, string to);

		void Download(string remotePath, string localPath, string mode, bool overwrite);

		void SetAttribute(string path, string value);
	}
}
