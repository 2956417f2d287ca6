/*
 * Adapts a Pbes2KeyWrapper engine to ICipherOptions: the constructor creates the engine and gives
 * every settable property an empty or false default, and each public member then forwards to the
 * engine. Setters and the action methods (start, process, finish, reset, stream read/write,
 * transform) rethrow EdiException as ClientException, while getters let engine exceptions pass
 * through unchanged. Key, IV and data each accept whole bytes, a start/length slice produced by
 * ByteConverter.BQ, or text turned into bytes by TextCodec2.V with the engine's ov() value. Events
 * and progress go out to an optional listener, and Dispose releases the engine.
 */
using Archiving;
using System;
using System.IO;
using System.Web;

#pragma warning disable 1591
#pragma warning disable 1572
#pragma warning disable 0168
#pragma warning disable 0252
#pragma warning disable 0618

namespace Archiving {
	internal class CipherSettings : CipherBase2 ,ICipherOptions ,IDisposable {
	/// <summary>
	/// Chains with a null listener; the three-argument constructor then also receives a null owner,
	/// so the engine ends up owned by this instance.
	/// </summary>
	public CipherSettings():this(null){		}
	public CipherSettings(CipherListener2 eventListener):this(eventListener,null){		}
	/// <summary>
	/// Set to null by Dispose; from then on every member that reaches the engine throws
	/// NullReferenceException, while the Report methods, which touch only the listener, keep
	/// working.
	/// </summary>
	private Pbes2KeyWrapper native_object;
	private CipherListener2 listener;

	public CipherSettings(CipherListener2 eventListener,object owner) {

		listener = eventListener;
		try 
		{
			// The engine gets this object as its first argument, and owner as its second, falling
			// back to this when owner is null.
			native_object = new Pbes2KeyWrapper(this,(owner==null)?this:owner);
			// Defaults go through the same engine members the public setters use: e for the name,
			// w for the key, n for the IV, c for the data, Yn for the mode, A for the padding, U
			// for the authenticated flag and t for streaming.
			native_object.e("");
			((ICipherWriter)native_object).w(new byte[] { });
			native_object.n(new byte[] { });
			native_object.c(new byte[] { });
			native_object.Yn("");
			((ICipherWriter)native_object).A("");
			native_object.U(false);
			native_object.t(false);
		}
		catch (EdiException e)    {    }
	}

	/// <summary>
	/// Setting the field to null after disposing makes a second Dispose call do nothing.
	/// </summary>
	public  void Dispose() {
		if (native_object!=null) {
			native_object.Dispose();
			native_object =null;
		}
	}

	#region AbstractHandle Members

		public virtual string GetCipherName() 
		{
			string retVal=native_object.q();
			return retVal;
		}

		public virtual void SetCipherName(string CHA) 
		{
			try 
			{
				native_object.e(CHA);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual byte[] GetCipherKey() 
		{
			byte[] retVal=native_object.V();
			return retVal;
		}

		public virtual void SetCipherKey(byte[] kdt) 
		{
			try 
			{
				((ICipherWriter)native_object).w(kdt);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Whatever ByteConverter.BQ returns for kdt, start and len is stored as the key; the IV
		/// and data range setters follow the same pattern with n and c.
		/// </summary>
		public virtual void SetCipherKeyRange(byte[] kdt,int start,int len) 
		{
			try 
			{
				((ICipherWriter)native_object).w(ByteConverter.BQ(kdt,start,len));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The string is converted by TextCodec2.V, passing the engine's current ov() value, and
		/// the resulting bytes are stored exactly as SetCipherKey would store them.
		/// </summary>
		public virtual void SetCipherKeyText(string kdt) 
		{
			try 
			{
				((ICipherWriter)native_object).w(TextCodec2.V(kdt,native_object.ov()));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual byte[] GetCipherIV() 
		{
			byte[] retVal=native_object.j();
			return retVal;
		}

		public virtual void SetCipherIV(byte[] pad) 
		{
			try 
			{
				native_object.n(pad);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetCipherIVRange(byte[] pad,int start,int len) 
		{
			try 
			{
				native_object.n(ByteConverter.BQ(pad,start,len));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetCipherIVText(string pad) 
		{
			try 
			{
				native_object.n(TextCodec2.V(pad,native_object.ov()));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual byte[] GetCipherData() 
		{
			byte[] retVal=native_object.O();
			return retVal;
		}

		public virtual void SetCipherData(byte[] scb) 
		{
			try 
			{
				native_object.c(scb);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetCipherDataRange(byte[] scb,int start,int len) 
		{
			try 
			{
				native_object.c(ByteConverter.BQ(scb,start,len));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetCipherDataText(string scb) 
		{
			try 
			{
				native_object.c(TextCodec2.V(scb,native_object.ov()));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetCipherMode() 
		{
			string retVal=native_object.jO();
			return retVal;
		}

		public virtual void SetCipherMode(string scs) 
		{
			try 
			{
				native_object.Yn(scs);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetCipherPadding() 
		{
			string retVal=native_object.P();
			return retVal;
		}

		public virtual void SetCipherPadding(string penc) 
		{
			try 
			{
				((ICipherWriter)native_object).A(penc);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// This class has no setter for the tag; it is only read from the engine's H().
		/// </summary>
		public virtual byte[] GetCipherTag() 
		{
			byte[] retVal=native_object.H();
			return retVal;
		}

		public virtual bool IsCipherAuthenticated() 
		{
			bool retVal=native_object.Z();
			return retVal;
		}

		public virtual void SetCipherAuthenticated(bool isn) 
		{
			try 
			{
				native_object.U(isn);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual bool IsCipherStreaming() 
		{
			bool retVal=native_object.n();
			return retVal;
		}

		public virtual void SetCipherStreaming(bool upw) 
		{
			try 
			{
				native_object.t(upw);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string TransformCipherText(string utf) 
		{
			try 
			{
				return native_object.ddB(utf);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void StartCipher() 
		{
			try 
			{
				native_object.jF();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Passes data to the engine's Unwrap and returns its result unchanged; ProcessFinalBytes
		/// does the same with Wrap.
		/// </summary>
		public virtual byte[] ProcessBytes(byte[] data) 
		{
			try 
			{
				return native_object.Unwrap(data);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void FinishCipher() 
		{
			try 
			{
				native_object.jm();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual byte[] ProcessFinalBytes(byte[] data) 
		{
			try 
			{
				return native_object.Wrap(data);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void ResetCipher() 
		{
			try 
			{
				native_object.jw();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The stream must really be a NativeStream: any other Stream type fails the cast with
		/// InvalidCastException, which the EdiException catch does not convert. WriteCipherStream
		/// has the same requirement.
		/// </summary>
		public virtual void ReadCipherStream(Stream stream) 
		{
			try 
			{
				native_object.YU((NativeStream)stream);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void WriteCipherStream(Stream stream) 
		{
			try 
			{
				native_object.YD((NativeStream)stream);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// With no listener the event is dropped rather than queued; ReportCipherProgress follows
		/// the same rule.
		/// </summary>
		public virtual void ReportCipherEvent(int code, string text)
		{
			if(listener!=null) {
				listener.Y(code, text);
			}
		}
		public virtual void ReportCipherProgress(long position, int percent)
		{
			if(listener!=null) {
				listener.a(position, percent);
			}
		}


		#endregion
	}
}
