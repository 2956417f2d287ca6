/*
 * One parameterless member that returns a bool.
 */
using System.Security.Cryptography.X509Certificates;
using ks0D4;

namespace ks230A
{
	internal interface Pvl
	{
		bool r();
	}
}
