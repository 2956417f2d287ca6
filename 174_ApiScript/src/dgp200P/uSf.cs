/*
 * Maps a function name to its argument writer. TEXT, matched through NJ.wP, gives a uSE over the
 * arguments; any other name gives null, which callers must handle.
 */
namespace dgp200P
{
	internal sealed class uSf
	{
		internal static uSI R(string functionName, lTh<lTI> arguments)
		{
			bool flag = NJ.wP("TEXT", functionName);
			uSI result;
			if (flag)
			{
				result = new uSE(arguments);
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
