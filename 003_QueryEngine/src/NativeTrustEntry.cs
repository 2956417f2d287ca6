/*
 * Pairs an integer type with an embedded NativeSignerRef value.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeTrustEntry
	{
		public int Type;
		public NativeSignerRef Signer;
	}
}
