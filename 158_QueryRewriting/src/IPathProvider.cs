/*
 * Describes itself and executes against an IFileSystemView.
 */
namespace QueryRewriting {
	internal interface IPathProvider
	{
		string GetDescription();

		void Execute(IFileSystemView view);
	}
}
