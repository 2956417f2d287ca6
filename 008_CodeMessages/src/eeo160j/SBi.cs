namespace eeo160j
{
	internal interface SBi : Siw, uu
	{
		/// <summary>
		/// Entry points that build an BravaNia from a source and produce a uX from items.
		/// </summary>
		BravaNia R(SOS source, bool flag, int value1, int value2, int value3, int value4, SQG key, int value5, SGF options);

		uX p(Swe target, SlF<Scc> items, int count, SXQ options);
	}
}
