/*
 * Three void members, each taking an int followed by one or two strings.
 */
using System.Net.Security;
using ks0D4;

namespace ks230A
{
	internal interface Cda
	{
		void Ap(int A, string A_1);

		void AO(int A, string A_1);

		void Mp(int A, string A_1, string A_2);
	}
}
