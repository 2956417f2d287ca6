/*
 * Holds two flags that OCR fills from connection settings, default false.
 */
namespace fi240Q
{
	internal class MetadataOptions
	{
		public bool C = false;
		public bool R = false;
		public MetadataOptions()
		{
		}
	}
}
