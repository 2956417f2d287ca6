/*
 * Plain mutable holder for two integers, Value and Limit, with no checks between them.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows.Forms;
using App.Counters;

namespace App.Counters
{
	internal sealed class CounterState
	{
		public int Value;
		public int Limit;
	}
}
