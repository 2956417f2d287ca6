/*
 * Five void members over XFM, PdM and Pzi arrays, two of which take nothing.
 */
namespace ks230A
{
	internal interface PFg
	{
		void GK(XFM A);

		void xr(PdM A, Pzi[] A_1);

		void Vh();

		void Vp();

		void Gh(PdM A);
	}
}
