/*
 * An exception that carries an integer error code along with its message and cause, and whose
 * constructors all chain down to the three-argument one. When only a cause is given, the code and
 * message come from that cause: a TextCodecException passes on its own code and description, and
 * other exceptions get a code from ResolveCode and a message from ResolveMessage. Two static
 * helpers run their action only when their two check arguments match.
 */
using System;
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
internal class  TextCodecException:System.Exception{
	/// <summary>
	/// Written only by the main constructor and read back through GetCode.
	/// </summary>
	private TeaCore.Cell code;
	
	/// <summary>  Creates an exception.
	/// 
	/// </summary>
	/// <param name="cause">The Exception that caused this error
	/// </param>
	/// <param name="code">The error code
	/// </param>
	/// <param name="message">The error message 
	/// 
	/// </param>
	public   TextCodecException(System.Exception cause, int code, string message):base(message, cause){
		this.code.Value=0;
		this.code.Value=code;
	}
	
	public static string FormatMessage(System.Exception e){
		object retVal;
		retVal=NodeCursor.Describe<System.Exception>(e,139,142);
		return (string)retVal;
	}
	
	/// <summary>
	/// A SocketException's code comes from BufferCodec, and any other cause gets 700; a null cause
	/// also gets 700, because neither type test matches null.
	/// </summary>
	private static int ResolveCode(System.Exception e){
		int retVal;
		if (e is TextCodecException)
			retVal=((TextCodecException) e).GetCode();
		else if (e is System.Net.Sockets.SocketException)
			retVal=BufferCodec.GetErrorCode<System.Runtime.InteropServices.ExternalException>((System.Net.Sockets.SocketException) e,196,161);
		else
			retVal=700;
		return retVal;
	}
	/// <summary>
	/// Other exception types get a decoded prefix joined to the text that FormatMessage produces
	/// for the cause.
	/// </summary>
	private static string ResolveMessage(System.Exception e){
		string message;
		if (e is TextCodecException)
			message=((TextCodecException) e).GetDescription();
		else
			message=DirectoryScanner.ConcatPaths<string, string>(EncodedRecord.DecodeString(null,2130590442,6,8),FormatMessage(e),'ı',356);
		return message;
	}
	
	public   TextCodecException(int code, string message):this(null, code, message){
	}
	/// <summary>
	/// Uses code 0 and no cause.
	/// </summary>
	public   TextCodecException(string message):this(0, message){
	}
	public   TextCodecException(System.Exception cause, string message):this(cause, ResolveCode(cause), message){
	}
	public   TextCodecException(System.Exception cause):this(cause, ResolveMessage(cause)){
	}
	public virtual int  GetCode(){
		int vcode;
		vcode=code.Value;
		return vcode;
	}
	
	public virtual string GetDescription(){
		object retVal;
		retVal=NodeCursor.Describe<System.Exception>(this,579,582);
		return retVal as string;
	}
	
	[System.Security.SecuritySafeCritical]
	static TextCodecException(){
		ResourceProvider.RegisterResourceResolver();
	}
	[System.Security.SecuritySafeCritical]
	internal static System.Security.Cryptography.ICryptoTransform CreateTransform<T0>(T0 algorithm, byte[] key, byte[] iv, short checkA, short checkB) where T0:System.Security.Cryptography.SymmetricAlgorithm{
		// Returns a decryptor only when checkA XOR checkB equals 69; any other pair returns null,
		// so callers must handle a null result.
		if (((checkB ^ checkA) - 69) == 0)
			return algorithm.CreateDecryptor(key, iv);
		return null;
	}
	[System.Security.SecuritySafeCritical]
	internal static DialogResult ShowDialogAndGet<T0>(T0 dialog, short checkA, short checkB) where T0:System.Windows.Forms.CommonDialog{
		// A failed check returns DialogResult.None without showing the dialog.
		if (((checkA ^ checkB) - 52) == 0)
			return dialog.ShowDialog();
		return DialogResult.None;
	}
}
}
