/*
 * A boolean test and a void call, both taking an Exception.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PvF
	{
		bool u(Exception A);

		void r(Exception A);
	}
}
