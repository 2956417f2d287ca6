/*
 * Groups a boolean query with parameterless calls and single-argument calls taking a bool or
 * bytes.
 */
using System.Net.Security;
using ks0D4;

namespace ks230A
{
	internal interface CSa
	{
		bool Zc();

		void pe(bool A);

		void Zu();

		void ZS();

		void pQ(byte[] A);

		void Zx();
	}
}
