/*
 * A disposable contract whose members exchange strings, byte arrays, native handles and a
 * Hashtable; callers should dispose instances once finished so implementers can release what they
 * hold.
 */
using System;
using System.Collections;
using ks0D4;
using ks2d7;
using ks323;
using ks8cd;
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal interface CQd : IDisposable
	{
		/// <summary>
		/// Takes the same ten leading parameters as M below, plus one extra trailing string.
		/// </summary>
		void S(string A, int A_1, int A_2, int A_3, CyC A_4, Cdv A_5, Cud A_6, string A_7, int A_8, string A_9, string A_10);

		void BD(Crr A);

		void Bf(string A);

		Cdv BN(string A);

		/// <summary>
		/// The overload below differs only in taking a string instead of a byte array as the second
		/// argument.
		/// </summary>
		Cdv AM(string A, byte[] A_1);

		Cdv AM(string A, string A_1);

		byte[] BY(string A);

		CyC[] BK(string A);

		/// <summary>
		/// Returns a native handle as IntPtr; BZ is the member that takes an IntPtr back.
		/// </summary>
		IntPtr cLT();

		int cLw();

		string Bh(string A);

		bool Bp(string A);

		string BO(string A);

		CXa BB(string A);

		string AG(string A, byte[] A_1);

		CXj AV(string A, byte[] A_1);

		void Sw(byte[] A, string A_1, string A_2, int A_3);

		void M(string A, int A_1, int A_2, int A_3, CyC A_4, Cdv A_5, Cud A_6, string A_7, int A_8, string A_9);

		void MV(int A, byte[] A_1, string A_2);

		void cLe();

		void BZ(IntPtr A);

		string cY(byte[] A, int A_1, int A_2, int A_3, string A_4);

		Hashtable cLQ();
	}
}
