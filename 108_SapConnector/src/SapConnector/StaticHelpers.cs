/*
 * Holds no members, and its private constructor blocks instantiation from outside the class.
 */
using System.Management;
using System.Web;

namespace SapConnector
{
	internal class StaticHelpers
	{
		private StaticHelpers()
		{
		}
	}
}
