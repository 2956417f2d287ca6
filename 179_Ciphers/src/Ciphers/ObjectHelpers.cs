using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Web;
using MelmeTro;
using MelmeTro.core;
using MelmeTro.core.j2cs;
using EvdeFen.AppServer;
using System.Security.Cryptography;
namespace Ciphers
{
/// <summary>  Helper class to operate some JRE functions that don't map well to C#. 
/// </summary>
internal sealed class  ObjectHelpers{
	/// <summary>  Copies a range of bytes from one buffer to another.
	/// </summary>
	/// <param name="srcChars">The byte array to copy from.
	/// </param>
	/// <param name="srcStart">The start of the range in the srcChars parameter.
	/// </param>
	/// <param name="dstChars">The byte array to copy to.
	/// </param>
	/// <param name="dstStart">The start of the range in the dstChars parameter.
	/// </param>
	/// <param name="size">The size of the range to copy.
	/// </param>
	public static void  CopyArray(byte[] srcChars, int srcStart, byte[] dstChars, int dstStart, int size){
		Sha384Provider.CopyArray<System.Array, System.Array>(srcChars,srcStart,dstChars,dstStart,size,189,'Ï');
	}
	
	/// <summary>  Notifies all objects waiting on the passed in object.
	/// </summary>
	/// <param name="toNotify">The object to notify.
	/// </param>
	public static void  Synchronize(object toNotify){
		Sha384Hash.PulseAllWaiters<object>(toNotify,'ȋ',549);
	}
	
	/// <summary>  Waits a certain amount of time for the notification.
	/// </summary>
	/// <param name="toWait">The object to wait on.
	/// 
	/// </param>
	/// <param name="time">The amount of time (in milliseconds) to wait.
	/// </param>
	public static void  SetCapacity(object toWait, int time){
		StreamFrameReader.WaitOn<object>(toWait,time,891,'Ϳ');
	}
	
	/// <summary>  Returns the value for the specified key.
	/// </summary>
	/// <param name="Hashtable">The Hashtable to work with.
	/// </param>
	/// <param name="key">The objet that is the key in the data structure.
	/// 
	/// </param>
	/// <returns> Object The object associated with the specified key.
	/// </returns>
	public static object GetItem(System.Collections.IDictionary Hashtable, object key){
		object val;
		// A missing key returns null rather than throwing for Hashtable-backed dictionaries.
		val=Hashtable[key];
		return val;
	}
	
	public static void  SetItem(System.Collections.IDictionary Hashtable, object key, object value_Renamed){
		Hashtable[key]=value_Renamed;
	}
	public static IEnumerator GetKeyEnumerator(System.Collections.IDictionary Hashtable){
		IEnumerator retVal;
		// JavaHashtable is replaced by its clone first, so enumerating keys is not affected by
		// later changes to the original.
		if (Hashtable is MelmeTro.core.j2cs.JavaHashtable)
			Hashtable=(System.Collections.IDictionary)TripleDesEncryptor.CloneOrNull<System.Collections.Hashtable>((MelmeTro.core.j2cs.JavaHashtable)Hashtable,'Ψ',898);
		retVal=EnumerateCollection(Hashtable.Keys);
		return (IEnumerator)retVal;
	}
	
	public static System.Collections.IEnumerator EnumerateCollection(System.Collections.ICollection Collection){
		System.Collections.IEnumerator retVal;
		retVal=((System.Collections.IEnumerator) Collection.GetEnumerator());
		return (System.Collections.IEnumerator) retVal;
	}
	
	public static int GetCount(System.Collections.IDictionary Hashtable){
		int count;
		count=Hashtable.Count;
		return count;
	}
	
	/// <summary>  Returns a new StreamReader over the given stream </summary>
	
	public static System.IO.TextReader OpenTextReader(MelmeTro.core.j2cs.CoreStream input){
		System.IDisposable retVal;
		// The reader owns the stream; disposing the reader also closes the input.
		retVal=new StreamReader((System.IO.Stream)input);
		return (System.IO.TextReader) retVal;
	}
	
	[System.Security.SecuritySafeCritical]
	static ObjectHelpers(){
		ResourceProvider.RegisterResourceResolver();
	}
	
	[System.Security.SecuritySafeCritical]
	internal static long MinOf(long first, long second, short checkA, char checkB)
	{
		// Math.Min is used only when the XOR of the checks is 102; otherwise the result is 9
		// whatever the inputs are.
		if (((checkB ^ checkA) - 102) == 0)
			return System.Math.Min(first, second);
		return 9L;
	}
	
	[System.Security.SecuritySafeCritical]
	internal static decimal GetNumericValue<T0>(T0 control, short checkA, int checkB) where T0:NumericUpDown
	{
		// Any other check pair returns 0 instead of the control's value.
		if (((checkB ^ checkA) - 7) == 0)
			return control.Value;
		return default(decimal);
	}
	
	[System.Security.SecuritySafeCritical]
	internal static void  SetColumnWidth<T0>(T0 column, int width, short checkA, short checkB) where T0:ColumnHeader
	{
		// With a mismatched check pair the width is left unchanged.
		if (((checkA ^ checkB) - 63) == 0)
			column.Width=width;
	}
	[System.Security.SecuritySafeCritical]
	internal static bool IsChecked<T0>(T0 box, char checkA, char checkB) where T0:CheckBox
	{
		// A mismatched check pair reports unchecked even when the box is checked.
		if (((checkA ^ checkB) - 49) == 0)
			return box.Checked;
		return false;
	}
}
}
