/*
 * One parameterless member that returns an object.
 */
namespace ks230A
{
	internal interface Pbo
	{
		object AD();
	}
}
