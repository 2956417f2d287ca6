/*
 * Path source with a prompt callback that takes a writable accept array.
 */
namespace QueryRewriting {
	internal interface IStorageMarker : IPathSource, IApiSession, IDriveConfigurable
	{
		void OnPrompt(int code, int options, bool[] accept);
	}
}
