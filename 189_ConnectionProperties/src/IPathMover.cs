namespace ConnectionProperties
{
	interface IPathMover
	{
		void Create(string path);

		void Remove(string path);

		/// <summary>
		/// Rename and Move take the directory, source, target and an overwrite flag in the same
		/// order.
		/// </summary>
		void Rename(string directory, string source, string target, bool overwrite);

		void Touch(string path);

		void Place(int index, string path);

		void Bundle(string path, string[] files);

		void Purge(string path);

		void Lock(string path);

		void Unlock(string path);

		void Link(string source, string target);

		void Move(string directory, string source, string target, bool overwrite);

		void Alias(string path, string alias);
    }
}
