using System.IO;

namespace ConnectionProperties
{
	interface IStreamReader
	{
		void Read(Stream stream);
    }
}
