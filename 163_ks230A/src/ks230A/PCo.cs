/*
 * Extends PCb with one member that returns a PCQ.
 */
namespace ks230A
{
	internal interface PCo : PCb
	{
		PCQ Jp();
	}
}
