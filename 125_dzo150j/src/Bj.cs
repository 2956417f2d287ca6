/*
 * Part of Bj: a static nested GaC starting null, plus a per-instance GaC.
 */
using EvdeFen.Remoting;
using System;
using System.Runtime.Remoting;
using System.Windows.Forms;

namespace dzo150j
{
	internal partial class Bj
	{

		private static GaC<string, GaC<string, string>> q = null;
		private GaC<String, String> v = new GaC<String, String>();

		/// <summary>
		/// Private, so only Bj's own code can create instances.
		/// </summary>
		private Bj()
		{

		}

	}
}
