/*
 * Holds no members, and its private constructor blocks instantiation from other classes.
 */
using System.Management;
using System.Web;


namespace SapConnector
{
	internal class ConstantsHolder
	{
		private ConstantsHolder()
		{
		}
	}
}
