/*
 * Two static methods each loop over an integer state, where every switch case sets the next state
 * and the loop ends only at a return case. Start states and several jumps are read from bytes of
 * MongoDBQueryDesigner.Payload, so that array must be filled before either method runs. Each
 * method returns null if the return case comes before the case that fetches its result.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Windows.Forms;
using Microsoft.ReportingServices.QueryDesigners;

internal sealed class AssemblyLoader
{
	[SecuritySafeCritical]
	internal static Assembly GetCurrentAssembly(int key, short seed)
	{
		ISerializable assembly = null;
		int parity = 0;
		int counter = 0;
		byte[] payload = EvdeFen.SSRS.MongoDBQueryDesigner.Payload;
		int state = payload[47];
		while (true)
		{
			switch (state)
			{
			case 0:
			case 9:
				parity = seed * seed;
				parity = seed + parity;
				state = 4;
				break;
			case 1:
			case 2:
				assembly = Assembly.GetExecutingAssembly();
				state = 3;
				break;
			case 3:
				counter++;
				parity = seed * seed;
				parity = seed + parity;
				state = 4;
				break;
			case 4:
				// seed*seed+seed equals seed*(seed+1), a product of consecutive integers, so it is
				// always even; for example, seed 3 gives 12, and the next state is 8.
				state = parity % 2 != 0 ? 10 : 8;
				break;
			case 5:
				assembly = null;
				state = payload[68] / 2;
				break;
			case 6:
				counter = 0;
				state = payload[47];
				break;
			case 7:
				state = payload[47];
				break;
			case 8:
				return (Assembly)assembly;
			case 10:
				// The check passes at zero; for example, key 115 and seed 3 give 112, minus 112 is
				// 0, and XOR with counter 0 stays 0.
				state = ((key ^ seed) - 112 ^ counter) == 0 ? 2 : 5;
				break;
			default:
				state = payload[11] - 135;
				break;
			}
		}
	}

	[SecuritySafeCritical]
	internal static Control GetQueryDesignerControl<TDesigner>(TDesigner designer, short seed, char key) where TDesigner : InternalQueryDesigner
	{
		IDisposable queryDesigner = null;
		int counter = 0;
		byte[] payload = EvdeFen.SSRS.MongoDBQueryDesigner.Payload;
		int state = payload[17] - 79;
		while (true)
		{
			switch (state)
			{
			case 0:
			case 9:
				return queryDesigner as Control;
			case 2:
				counter++;
				// The payload branch is always taken because seed*seed+seed is always even.
				state = (seed * seed + seed) % 2 == 0 ? payload[266] : 8;
				break;
			case 3:
				queryDesigner = null;
				state = 2;
				break;
			case 4:
			case 11:
				state = 5;
				break;
			case 5:
				state = ((seed ^ key) - 76 ^ counter) == 0 ? 6 : payload[147] - 62;
				break;
			case 6:
				queryDesigner = designer.QueryDesigner;
				state = 2;
				break;
			case 7:
				counter = 0;
				state = payload[17] - 79;
				break;
			case 8:
				state = payload[357] + 4;
				break;
			default:
				state = 7;
				break;
			}
		}
	}
}
