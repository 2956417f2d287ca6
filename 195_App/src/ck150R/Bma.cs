/*
 * Stores two integers and an owner as a new entry at the next index of state's array, calling IU
 * instead once that index reaches 100.
 */
using System.Data.Common;
using System.Net.Mail;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Messaging;

namespace ck150R {
	internal partial class Bma {
		private static void PushEntry(Bma.lf state, int first, int second, Bma.ld owner) {
			Bma.le entry = new Bma.le();
			// Y is raised before the check, so a Y of 99 fills slot 100's check and reaches IU
			// with Y left at 100.
			state.Y++;
			if(state.Y >= 100) IU(state, owner);
			else {
				state.d[state.Y] = entry;
				entry.G = first;
				entry.i = second;
				entry.T = owner;
			}
		}
	}
}
