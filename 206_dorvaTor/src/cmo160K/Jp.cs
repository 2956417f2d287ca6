/*
 * Declares class Jp, whose only member is an empty private nested class.
 */
using cmo160K;
using System.Web;

namespace cmo160K
{
	internal class Jp
	{
		private sealed class State
		{
		}
	}
}
