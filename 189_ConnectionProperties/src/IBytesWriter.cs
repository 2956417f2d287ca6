namespace ConnectionProperties
{
	interface IBytesWriter
	{
		void WriteBytes(byte[] data);
    }
}
