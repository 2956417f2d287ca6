/*
 * Holds a shared integer counter whose increments and overwrites go through Interlocked
 * operations.
 */
using System.Threading;


using System.Windows.Forms;

using Microsoft.Win32;




using System.Web;
using System.Security;
using System.Management;
using System.Data.Common;


namespace QueryEngine {
internal sealed class AtomicCounter {
	private int value;
	public AtomicCounter(int initialValue)
	{
		
			value = initialValue;
	}
	
	public AtomicCounter() : 
			this(0)
	{
	}
	public int Read()
	{
		return value;
	}
	public int GetAndIncrement()
	{
		// Increment returns the new value, so subtracting one yields the previous value: from 5,
		// it stores 6 and returns 5.
		return System.Threading.Interlocked.Increment(ref value) - 1;
	}
	public void SetValue(int newValue)
	{
		System.Threading.Interlocked.Exchange(ref value, newValue);
	}
}

}
