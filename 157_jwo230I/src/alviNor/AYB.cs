namespace alviNor
{
	/*
	 * A simple data structure 
	 */
	sealed class AYB
	{
	    internal AYB(string a, string b) {
			T = a;
			I = b;
	    }
	
		public readonly string T, I;
	}
}
