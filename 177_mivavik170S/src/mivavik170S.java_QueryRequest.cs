/*
 * Parameters of one query. The fetcher treats p as a row limit, with 0 meaning no limit and its
 * sign ignored. S is passed to IIR.t for each reader.
 */
namespace mivavik170S
{
	internal sealed class QueryRequest
    {
		public readonly string q;
		public readonly string w;
		public readonly bool j;
		public int a;
		public int p;
		public byte[] bpg = new byte[0];
		public byte[] H = new byte[0];
		public readonly int S;

		protected internal QueryRequest(string databaseName, string collectionName, bool option)
		{
			q = databaseName;
			w = collectionName;
			S = 1;
			j = option;
			a = 0;
			p = 0;
		}
	}
}
