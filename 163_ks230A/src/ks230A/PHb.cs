/*
 * An action, a parameterless accessor, and a member that returns an object for a Pzj.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PHb
	{
		void Ih();

		bX Ip();

		object JS(Pzj A);
	}
}
