/*
 * Records a sent packet at send time: its number y, send time g, G from packet.Y(), and the flags
 * A and X from packet.E() and packet.h(). F returns the packet and T reports whether it is a dym.
 */
using System.Runtime.CompilerServices;

namespace dds240O {
	using dds230O;
	internal sealed class dAk {
		private dyC U;
		internal long y;
		internal long g;
		internal int G;
		internal bool X;
		internal bool A;
		public dAk(dyC packet, long sendTime)
		{
			U = packet;
			y = packet.C();
			g = sendTime;
			G = packet.Y();
			A = packet.E();
			X = packet.h();
		}
		public bool T()
		{
			return (object)U is dym;
		}
		public dyC F()
		{
			return U;
		}
	}
}
