/*
 * Seven parameterless members, returning among other things a bool, a string and an Exception.
 */
using System;
using ks0D4;
using ks2d7;
using ks323;
using ks8cd;

namespace ks230A
{
	internal interface PCb
	{
		void JQ();

		bool JD();

		string Jf();

		PjN<lFk> JN();

		PjN<lFk> JY();

		gl JK();

		Exception Jh();
	}
}
