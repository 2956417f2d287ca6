/*
 * One member that returns an XFH array from two arguments.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PCg
	{
		XFH[] a(du A, XFH A_1);
	}
}
