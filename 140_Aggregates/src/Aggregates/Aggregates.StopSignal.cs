/*
 * Carries one stop flag that RequestStop sets; nothing in this class clears it.
 */
#pragma warning disable
using System.Net.Sockets;
using System.Security.Cryptography;
using dpp2478p5f5;
using dpp23Q8Y;
using dppu23W;
using dppf24dF;
using dppg24Ug;
using dppk24kV;
using dppx24F9;
using pq1Y0Um;
using pq1Y0U6;
using pq1Y0U2;
using pq1Y0TU;
using pq1Y0OX;
using pq1Y0Oy;
using pq1Y0RV;
using pq1Y0Rl;
using pq1Y0So;
using pq1Y1N9;
using pq1Y1Rw;
using pq1Y1Rb;
using pq1Y1Qx;
using pq1Y1MN;
using pq1Y1Mq;
using pq1Y1PC;
using pq1Y1Pf;
using pq1Y1KW;
using pq1Y1K6;
using pq1Y1az;
using pq1Y1h0;
using pq1Y1gS;
using pq1Y1f7;
using pq1Y1fH;
using pq1Xzbf;
using pq1Xzcg;
using pq1Xz91;
using pq1Xz8k;
using pq1Xzah;
using pq1Xz9P;
using pq1Xzey;
using pq1Xzf9;
using pq1Xz1Q;
using pq1Xz2W;
using pq1Xz4M;
using pq1Xz5y;
using pq1Xz7i;
namespace Aggregates {
	internal class StopSignal {
		/// <summary>
		/// volatile makes a stop set on one thread visible to other threads reading the field
		/// without a lock.
		/// </summary>
		private volatile bool stopRequested = false;

		public void RequestStop() {
			stopRequested = true;
		}
	}
}
