/*
 * Seven members; rO takes another XMP and an Xoe and returns an int.
 */
namespace ks230A
{
	internal interface XMP
	{
		object wL();

		void Ip(object A);

		void IO(object A);

		bool wc();

		int rO(XMP A, Xoe A_1);

		int wu();

		int wS();
	}
}
