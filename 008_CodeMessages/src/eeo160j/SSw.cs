/*
 * Maps Scp items to SOS and SOV values, those three types to strings, and returns an SGu.
 */
namespace eeo160j
{
	internal interface SSw
	{
		SGu yh();

		SOS yx(Scp item);

		SOV yj(Scp item);

		string yT(SOS item);

		string yB(SOV item);

		string yW(Scp item);
	}
}
