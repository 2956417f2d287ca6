/*
 * Wraps a NativeWriter and exposes its options and write operations through IFileWriter and
 * IWriterOptions. Mode, format and line ending each have an integer getter, a name getter that
 * maps codes through a switch, and integer and string setters; the string setter upper-cases its
 * input and calls the integer one. Setters and operations catch EdiException from the writer and
 * rethrow it as ClientException, while getters pass the writer's values through directly. The
 * writer is built in the constructor and released by Dispose, and the On* methods forward to an
 * optional IWriterListener.
 */
using System;

namespace Archiving
{
	internal class EdiFileWriter : IFileWriter, IWriterOptions, System.IDisposable
	{
		/// <summary>
		/// Disposes the writer and clears the field, so a second call does nothing; later calls
		/// that use instance dereference null.
		/// </summary>
		public void  Dispose()
		{
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
		}

		/// <summary>
		/// Created in the constructor and cleared by Dispose; every member other than the On*
		/// methods uses it.
		/// </summary>
		private NativeWriter instance = null;
		private IWriterListener eventHandler = null;

        public EdiFileWriter() : this(null)
        {
        }

        public EdiFileWriter(IWriterListener eventHandler) :
            this(eventHandler, (object)null)
        {
        }

        /// <summary>
        /// When peer is null, this object is passed as the writer's second argument as well as its
        /// first.
        /// </summary>
        public EdiFileWriter(IWriterListener eventHandler, object peer)
        {
            this.eventHandler = eventHandler;
            
            try
            {
                instance = new NativeWriter(this, ((peer == null) ? this : peer));
                // b(0), D("") and P(0) are the calls SetMode, SetName and SetFormat make. A new
                // writer therefore starts in CREATE (0) mode with an empty name and AUTOMATIC (0)
                // format; line ending is not set here.
                instance.b(0);
                instance.D("");
                instance.P(0);
            }
            catch (EdiException e)
            {
            }
        }


		/// <summary>
		/// Raw mode code from instance.j(); SetLineEnding calls the separate j(int) overload.
		/// </summary>
		public virtual int GetModeIndex()
		{
            int ret__ = instance.j();
			return ret__;
		}

		/// <summary>
		/// Only 0 to 2 have names; any other code, such as 3, raises an EdiException that becomes
		/// ClientException.
		/// </summary>
		public virtual System.String GetMode()
		{
            try
            {
                int enumValue = GetModeIndex();
                
                switch (enumValue)
				{

					case 0: 
                        return "CREATE";
					
					case 1: 
                        return "OVERWRITE";
					
					case 2: 
                        return "APPEND";
					
					default: 
                        throw new EdiException("The Enum value \'" + enumValue + "\' is invalid.");
					
				}
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Mode is written through b(int) and read through j(); integers are not range-checked
		/// here.
		/// </summary>
		public virtual void SetMode(int nValue)
		{
            try
            {
                instance.b(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		/// <summary>
		/// Case-insensitive, so "append" selects 2.
		/// </summary>
		public virtual void SetMode(System.String sValue)
		{
            try
            {
                if (sValue == null)
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (sValue.ToUpper())
                {

                    case "CREATE":
                        this.SetMode(0);
                        break;
					
                    case "OVERWRITE":
                        this.SetMode(1);
                        break;
					
                    case "APPEND":
                        this.SetMode(2);
                        break;
					
                    default: 
                        throw new EdiException("The Enum string value \'" + sValue + "\' is invalid.");

                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Returns the byte array from instance.U().
		/// </summary>
		public virtual byte[] GetBuffer()
		{
            byte[] ret__ = instance.U();
			return ret__;
		}
		
		/// <summary>
		/// The name is read through b() and written through D in SetName; b(int) is the separate
		/// mode setter.
		/// </summary>
		public virtual System.String GetName()
		{
            System.String ret__ = instance.b();
			return ret__;
		}

		public virtual void  SetName(System.String sValue)
		{
            try
            {
                instance.D(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual int GetFormatIndex()
		{
            int ret__ = instance.G();
			return ret__;
		}
		
		/// <summary>
		/// Uses the same seven names, in the same order, as EdiDocument2.GetSyntax, so 6 is JSON.
		/// </summary>
		public virtual System.String GetFormat()
		{
            try
            {
                int enumValue = GetFormatIndex();
                
                switch (enumValue)
				{

					case 0: 
                        return "AUTOMATIC";
					
					case 1: 
                        return "BINARY";
					
					case 2: 
                        return "BIZ_TALK";
					
					case 3: 
                        return "SEF";
					
					case 4: 
                        return "BOTS";
					
					case 5: 
                        return "ALTOVA";
					
					case 6: 
                        return "JSON";
					
					default: 
                        throw new EdiException("The Enum value \'" + enumValue + "\' is invalid.");
					
				}
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}


		/// <summary>
		/// Format is written through P(int); Start calls the parameterless P(), a different
		/// overload.
		/// </summary>
		public virtual void SetFormat(int nValue)
		{
            try
            {
                instance.P(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		public virtual void SetFormat(System.String sValue)
		{
            try
            {
                if (sValue == null)
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (sValue.ToUpper())
                {

                    case "AUTOMATIC":
                        this.SetFormat(0);
                        break;
					
                    case "BINARY":
                        this.SetFormat(1);
                        break;
					
                    case "BIZ_TALK":
                        this.SetFormat(2);
                        break;
					
                    case "SEF":
                        this.SetFormat(3);
                        break;
					
                    case "BOTS":
                        this.SetFormat(4);
                        break;
					
                    case "ALTOVA":
                        this.SetFormat(5);
                        break;
					
                    case "JSON":
                        this.SetFormat(6);
                        break;
					
                    default: 
                        throw new EdiException("The Enum string value \'" + sValue + "\' is invalid.");

                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		public virtual int GetLineEndingIndex()
		{
            int ret__ = instance.L();
			return ret__;
		}
		
		/// <summary>
		/// Codes outside 0 to 3 reach the default branch and end as ClientException.
		/// </summary>
		public virtual System.String GetLineEnding()
		{
            try
            {
                int enumValue = GetLineEndingIndex();
                
                switch (enumValue)
				{

					case 0: 
                        return "NONE";
					
					case 1: 
                        return "CR";
					
					case 2: 
                        return "LF";
					
					case 3: 
                        return "CRLF";
					
					default: 
                        throw new EdiException("The Enum value \'" + enumValue + "\' is invalid.");
					
				}
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		/// <summary>
		/// Line ending is written through j(int) and read by L(); the constructor leaves it at
		/// whatever value the writer starts with.
		/// </summary>
		public virtual void SetLineEnding(int nValue)
		{
            try
            {
                instance.j(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		/// <summary>
		/// Upper-cased first, so "crlf" selects 3.
		/// </summary>
		public virtual void SetLineEnding(System.String sValue)
		{
            try
            {
                if (sValue == null)
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (sValue.ToUpper())
                {

                    case "NONE":
                        SetLineEnding(0);
                        break;
					
                    case "CR":
                        SetLineEnding(1);
                        break;
					
                    case "LF":
                        SetLineEnding(2);
                        break;
					
                    case "CRLF":
                        SetLineEnding(3);
                        break;
					
                    default: 
                        throw new EdiException("The Enum string value \'" + sValue + "\' is invalid.");

                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Forwards to instance.ui; GetNamedValue calls ddB, the same pair of member names
		/// EdiDocument2 uses for AddEntry and LookupValue.
		/// </summary>
		public virtual void  SetProperty(System.String sName, System.String sValue)
		{

            try
            {
                instance.ui(sName, sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual System.String GetNamedValue(System.String sName)
		{

            try
            {
                return instance.ddB(sName);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// This and the other parameterless operations below each call one writer member and
		/// convert its EdiException to ClientException.
		/// </summary>
		public virtual void  BeginWrite()
		{

            try
            {
                instance.wj();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  EndWrite()
		{

            try
            {
                instance.wE();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Reset()
		{

            try
            {
                instance.ww();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Returns the result of instance.Mj.
		/// </summary>
		public virtual System.String ReadAll()
		{

            try
            {
                return instance.Mj();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Finish()
		{

            try
            {
                instance.wt();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Discard()
		{

            try
            {
                instance.wq();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Calls the parameterless P(), not the P(int) format setter.
		/// </summary>
		public virtual void  Start()
		{

            try
            {
                instance.P();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Passes the string to dSB, the same member name EdiDocument2.ImportText calls on its
		/// reader.
		/// </summary>
		public virtual void  WriteText(string sOutputPath)
		{
            try
            {
                instance.dSB(sOutputPath);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// The stream must be a NativeStream; otherwise the cast throws InvalidCastException, which
		/// leaves without ClientException wrapping.
		/// </summary>
		public virtual void  ImportStream(System.IO.Stream stmInBound)
		{
			
            try
            {
                
                instance.dSN(((NativeStream) stmInBound));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Rollback()
		{

            try
            {
                instance.wd();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Validate()
		{

            try
            {
                instance.I();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Same cast rule as ImportStream, but the stream goes to gf rather than dSN.
		/// </summary>
		public virtual void  ExportStream(System.IO.Stream stmInBound)
		{
            try
            {
                
                instance.gf(((NativeStream) stmInBound));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Compact()
		{

            try
            {
                instance.wK();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Optimize()
		{

            try
            {
                instance.wx();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Verify()
		{

            try
            {
                instance.wV();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void  Sync()
		{

            try
            {
                instance.H();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// AppendText, WriteSegment, WriteRecord, WriteField, WriteValue and WriteMarker each pass
		/// one string to a different writer member: gb, gs, gL, gP, gM and gj in that order.
		/// </summary>
		public virtual void AppendText(System.String bytes)
		{
            try
            {
                instance.gb(bytes);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		public virtual void WriteSegment(System.String sSRC)
		{

            try
            {
                instance.gs(sSRC);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		public virtual void  WriteRecord(System.String sValue)
		{
            try
            {
                instance.gL(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		public virtual void  WriteField(System.String sValue)
		{
            try
            {
                instance.gP(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		public virtual void  WriteValue(System.String sValue)
		{
            try
            {
                instance.gM(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		public virtual void  WriteMarker(System.String sValue)
		{
            try
            {
                instance.gj(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		
		/// <summary>
		/// Forwards to the listener's e when one was given; otherwise the message is dropped.
		/// </summary>
		public virtual void  OnMessage(int nMessageLevel, System.String sMessage)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.e(nMessageLevel, sMessage);
            }

		}

		/// <summary>
		/// Passes the byte array to the listener's H as is.
		/// </summary>
		public virtual void  OnData(byte[] statement)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.H(statement);
            }
		}
		
		/// <summary>
		/// All seven arguments go unchanged to the listener's g.
		/// </summary>
		public virtual void  OnSegment(int nRowNum, System.String sResult, int nStatusCode, System.String sStatus, System.String sQuery, System.String sUpdateCount, int nSQLCode)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.g(nRowNum, sResult, nStatusCode, sStatus, sQuery, sUpdateCount, nSQLCode);
            }
		}
	}
}
