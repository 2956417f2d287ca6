namespace ConnectionProperties
{
	interface IBlockWriter
	{
		void WriteHeader(string text);

		void WriteBody(byte[] data, string first, string second, string third, bool[] flags);
    }
}
