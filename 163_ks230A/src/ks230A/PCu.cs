/*
 * Generic over PCy; its one member returns a PCy from a single argument.
 */
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PCu<PCy>
	{
		PCy u(bC A);
	}
}
