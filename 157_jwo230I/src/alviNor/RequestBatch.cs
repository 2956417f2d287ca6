namespace alviNor
{
	/*
	 * A simple data structure 
	 */
	sealed class RequestBatch
	{
	    internal RequestBatch(string a, string b) {
			T = a;
			I = b;
	    }
	
		public readonly string T, I;
	}
}
