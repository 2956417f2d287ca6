/*
 * Queued event record holding the script path L, the input e, the callback T and the event name u.
 */
namespace dxo150O
{
	internal sealed class LGL
	{
		public string L;

		public LVs e;

		public LDJ T;

		public string u = "";

		public LGL(string path, string name, LVs input, LDJ callback)
		{
			L = path;
			e = input;
			u = name;
			T = callback;
		}
	}
}
