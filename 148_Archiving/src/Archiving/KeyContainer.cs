namespace Archiving
{
    	/// <summary>
    	/// Holds one header sink and two text buffers that are always cleared together by ClearAll.
    	/// </summary>
    	sealed internal class KeyContainer
	{
		
		/// <summary> Clears the header and both buffers.</summary>
		public void  ClearAll()
		{
			// The header is reset first, then both buffers are emptied; none of them is replaced.
			Provider.Reset();
			Primary.D();
			Secondary.D();
		}
		
		public IJwsHeaderSink Provider = new IJwsHeaderSink();
		
		public TextBuffer Primary = new TextBuffer();
		
		public TextBuffer Secondary = new TextBuffer();
	}
}
