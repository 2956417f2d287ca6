using System;
using System.Data.Common;
using System.Windows.Forms;


namespace Archiving
{
	/// <summary>
	/// Each setter and action here catches EdiException and rethrows it wrapped in ClientException,
	/// so callers only see the public exception type. Plain getters are not wrapped, so their
	/// failures reach the caller unchanged.
	/// </summary>
	internal class SyslogSender : SyslogSenderBase, System.IDisposable
	{
		#region Constructors
		public SyslogSender() : this(null) {}
		
		public SyslogSender(SyslogListener listener) : this(listener, null) {}
		
		public SyslogSender(SyslogListener listener, object owner)
		{
			//--- Class init
			this.listener = listener;
			// If constructing or configuring the client throws EdiException, the error is not
			// passed on, so client can end up null and any later member except Dispose will throw
			// NullReferenceException.
			try {
				// When no owner is given, this sender is passed as the owner as well as the
				// back-reference, so the client never receives a null owner.
				client = new SyslogClient(this, owner == null ? this : owner);
				// 514 is the standard syslog port; this line and the port call below set the
				// defaults that the port getters return until a caller changes them.
				client.dhS(514);
				// The limited-broadcast address is the default target, so a new sender reaches the
				// local segment before any host or address is set.
				client.dhB("255.255.255.255");
				client.dhu(514);
				// Client authentication starts off, so IsBound returns false until SetBound(true)
				// is called.
				client.SetSslAuthenticateClients(false);
			} catch (EdiException) {
			}
		}
		#endregion

		/// <summary>
		/// Dispose can be called more than once: client is set to null after the first call, so
		/// later calls do nothing. Any other member called after Dispose throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			bool isNull = client == null;
			
			if (!isNull)
			{
				client.Dispose();
				// Clearing the field is what makes a repeated Dispose a no-op.
				client = null;
			}
		}

        #region Properties
        /// <summary>
        /// The value comes from the client's active state, and SetBroadcast changes it through
        /// SetTcpActive; the name does not match the member used.
        /// </summary>
        public virtual bool IsBroadcast()
        {
            bool value = this.client.IsActive();
            return value;
        }

        public virtual void SetBroadcast(bool value)
        {
            try
            {
                this.client.SetTcpActive(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetHost()
        {
            string value = this.client.fL();
            return value;
        }

        public virtual void SetHost(string value)
        {
            try
            {
                client.dhk(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetLocalPort()
        {
            int value = this.client.ft();
            return value;
        }

        public virtual void SetLocalPort(int value)
        {
            try
            {
                this.client.dhS(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetAddress()
        {
            string value = this.client.fi();
            return value;
        }

        public virtual void SetAddress(string value)
        {
            try
            {
                this.client.dhB(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetRemotePort()
        {
            int value = this.client.fw();
            return value;
        }

        public virtual void SetRemotePort(int value)
        {
            try
            {
                this.client.dhu(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each Send overload replaces the whole primary slot with a new KeyMaterial. Anything set
        /// earlier through the SetPrimary members is lost, so call Send first and then adjust
        /// fields.
        /// </summary>
        public virtual void Send()
        {
            try
            {
                // A KeyMaterial built with no arguments still fills the slot, so IsPrimaryNull
                // returns false after this call.
                this.client.SetSslAcceptServerCert(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Send(string encoded)
        {
            try
            {
                this.client.SetSslAcceptServerCert(new KeyMaterial(encoded));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Send(byte[] encoded)
        {
            try
            {
                // The array is copied, so a later change to the caller's buffer does not change
                // the stored material; null is passed on as null.
                this.client.SetSslAcceptServerCert(new KeyMaterial(encoded == null ? null : (byte[])encoded.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// storeType uses the same codes as the key-type table: 0 to 23 or 99.
        /// </summary>
        public virtual void Send(int storeType, string store, string password, string subject)
        {
            try
            {
                this.client.SetSslAcceptServerCert(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Send(int storeType, string store, string password, string subject, string option)
        {
            try
            {
                this.client.SetSslAcceptServerCert(new KeyMaterial(storeType, store, password, subject, option));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Send(int storeType, string store, string password, byte[] subject)
        {
            try
            {
                // Only the subject bytes are copied; the string arguments are passed as given.
                this.client.SetSslAcceptServerCert(new KeyMaterial(storeType, store, password, subject == null ? null : (byte[])subject.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Send(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                // The store bytes are copied before use, so the caller may reuse the buffer.
                this.client.SetSslAcceptServerCert(new KeyMaterial(storeType, store == null ? null : (byte[])store.Clone(), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Send(int storeType, byte[] store, string password, string subject, string option)
        {
            try
            {
                this.client.SetSslAcceptServerCert(new KeyMaterial(storeType, store == null ? null : (byte[])store.Clone(), password, subject, option));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Send(int storeType, byte[] store, string password, byte[] subject)
        {
            try
            {
                // Both arrays are copied independently; either one may be null.
                this.client.SetSslAcceptServerCert(new KeyMaterial(storeType, store == null ? null : (byte[])store.Clone(), password, subject == null ? null : (byte[])subject.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Check this before any GetPrimary or SetPrimary field member, since they call methods on
        /// the slot directly and throw NullReferenceException when it is empty.
        /// </summary>
        public virtual bool IsPrimaryNull()
        {
            try
            {
                return this.client.GetSslAcceptServerCert() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPrimaryName()
        {
            // Not wrapped, so an empty slot or a client failure reaches the caller as it is.
            string value = this.client.GetSslAcceptServerCert().dWW();
            return value;
        }

        public virtual byte[] GetPrimaryBytes()
        {
            byte[] value = this.client.GetSslAcceptServerCert().ddu();
            return value;
        }

        public virtual void SetPrimaryBytes(byte[] value)
        {
            try
            {
                // A copy is stored so that later edits to value do not reach the slot; null is
                // passed through.
                this.client.GetSslAcceptServerCert().K(value == null ? null : (byte[])value.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// offset and length select part of data; what happens when they fall outside the array
        /// depends on ByteConverter.BQ.
        /// </summary>
        public virtual void SetPrimaryBytesRange(byte[] data, int offset, int length)
        {
            try
            {
                this.client.GetSslAcceptServerCert().K(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrimaryText(string value)
        {
            try
            {
                // The text goes through ByteConverter.sQ before being stored by the same call as
                // SetPrimaryBytes.
                this.client.GetSslAcceptServerCert().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPrimaryLabel()
        {
            string value = this.client.GetSslAcceptServerCert().dWi();
            return value;
        }

        public virtual string GetPrimaryTag()
        {
            string value = this.client.GetSslAcceptServerCert().dWm();
            return value;
        }

        public virtual void SetPrimaryRegion(string value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPrimaryKind()
        {
            string value = this.client.GetSslAcceptServerCert().dih();
            return value;
        }

        public virtual string GetPrimaryScope()
        {
            string value = this.client.GetSslAcceptServerCert().dik();
            return value;
        }

        public virtual string GetPrimaryLevel()
        {
            string value = this.client.GetSslAcceptServerCert().diR();
            return value;
        }

        public virtual string GetPrimaryOwner()
        {
            string value = this.client.GetSslAcceptServerCert().dWR();
            return value;
        }

        public virtual string GetPrimarySource()
        {
            string value = this.client.GetSslAcceptServerCert().dWB();
            return value;
        }

        public virtual bool IsPrimaryEnabled()
        {
            bool value = this.client.GetSslAcceptServerCert().dWS();
            return value;
        }

        public virtual string GetPrimaryDescription()
        {
            string value = this.client.GetSslAcceptServerCert().dWl();
            return value;
        }

        public virtual string GetPrimaryVersion()
        {
            string value = this.client.GetSslAcceptServerCert().dWN();
            return value;
        }

        public virtual string GetPrimaryComment()
        {
            string value = this.client.GetSslAcceptServerCert().dWx();
            return value;
        }

        public virtual void SetPrimaryComment(string value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetPrimaryIndex()
        {
            int value = this.client.GetSslAcceptServerCert().dWY();
            return value;
        }

        public virtual string GetPrimaryAlias()
        {
            string value = this.client.GetSslAcceptServerCert().dWa();
            return value;
        }

        public virtual string GetPrimaryFormat()
        {
            string value = this.client.GetSslAcceptServerCert().dWF();
            return value;
        }

        public virtual byte[] GetPrimaryRaw()
        {
            byte[] value = this.client.GetSslAcceptServerCert().ddS();
            return value;
        }

        public virtual void SetPrimaryRaw(byte[] value)
        {
            try
            {
                // Raw data is copied before storing, just as in SetPrimaryBytes.
                this.client.GetSslAcceptServerCert().H(value == null ? null : (byte[])value.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrimaryRawRange(byte[] data, int offset, int length)
        {
            try
            {
                this.client.GetSslAcceptServerCert().H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetPrimaryRawText(string value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPrimaryFingerprint()
        {
            string value = this.client.GetSslAcceptServerCert().ddB();
            return value;
        }

        public virtual void SetPrimaryFingerprint(string value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetPrimaryKeyType()
        {
            int value = this.client.GetSslAcceptServerCert().ddN();
            return value;
        }

        /// <summary>
        /// Maps the stored store-type code to its name. Codes 0 to 23 and 99 are valid; anything
        /// else, such as 24 or 98, becomes ClientException. This table must stay identical to the
        /// one in SetPrimaryKeyTypeName and to the Secondary and Tertiary copies, or a name will
        /// not round-trip.
        /// </summary>
        public virtual string GetPrimaryKeyTypeName()
        {
            try
            {
                int keyType = GetPrimaryKeyType();
                switch (keyType)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        // Thrown inside the try so the catch below turns it into ClientException
                        // like every other failure.
                        throw new EdiException("The Enum value '" + keyType + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The value is passed on unchecked here, unlike SetPrimaryKeyTypeName. A code outside the
        /// table is only rejected later by GetPrimaryKeyTypeName, if at all.
        /// </summary>
        public virtual void SetPrimaryKeyType(int value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Parses a store-type name without regard to case; for example "pfxblob" stores 3. A null
        /// or unknown name is rejected before anything is stored, so the slot keeps its previous
        /// type.
        /// </summary>
        public virtual void SetPrimaryKeyTypeName(string value)
        {
            try
            {
                // The null check must come before ToUpper, which would otherwise throw
                // NullReferenceException and skip the ClientException wrapping.
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                // ToUpper uses the current culture. Under a culture with special casing rules, a
                // lower-case name may fail to match its upper-case constant.
                string upper = value.ToUpper();
                if (upper == "USER")
                {
                    SetPrimaryKeyType(0);
                }
                else
                {
                    if (upper == "MACHINE")
                    {
                        SetPrimaryKeyType(1);
                    }
                    else
                    {
                        if (upper == "PFXFILE")
                        {
                            SetPrimaryKeyType(2);
                        }
                        else
                        {
                            if (upper == "PFXBLOB")
                            {
                                SetPrimaryKeyType(3);
                            }
                            else
                            {
                                if (upper == "JKSFILE")
                                {
                                    SetPrimaryKeyType(4);
                                }
                                else
                                {
                                    if (upper == "JKSBLOB")
                                    {
                                        SetPrimaryKeyType(5);
                                    }
                                    else
                                    {
                                        if (upper == "PEMKEY_FILE")
                                        {
                                            SetPrimaryKeyType(6);
                                        }
                                        else
                                        {
                                            if (upper == "PEMKEY_BLOB")
                                            {
                                                SetPrimaryKeyType(7);
                                            }
                                            else
                                            {
                                                if (upper == "PUBLIC_KEY_FILE")
                                                {
                                                    SetPrimaryKeyType(8);
                                                }
                                                else
                                                {
                                                    if (upper == "PUBLIC_KEY_BLOB")
                                                    {
                                                        SetPrimaryKeyType(9);
                                                    }
                                                    else
                                                    {
                                                        if (upper == "SSHPUBLIC_KEY_BLOB")
                                                        {
                                                            SetPrimaryKeyType(10);
                                                        }
                                                        else
                                                        {
                                                            if (upper == "P7BFILE")
                                                            {
                                                                SetPrimaryKeyType(11);
                                                            }
                                                            else
                                                            {
                                                                if (upper == "P7BBLOB")
                                                                {
                                                                    SetPrimaryKeyType(12);
                                                                }
                                                                else
                                                                {
                                                                    if (upper == "SSHPUBLIC_KEY_FILE")
                                                                    {
                                                                        SetPrimaryKeyType(13);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (upper == "PPKFILE")
                                                                        {
                                                                            SetPrimaryKeyType(14);
                                                                        }
                                                                        else
                                                                        {
                                                                            if (upper == "PPKBLOB")
                                                                            {
                                                                                SetPrimaryKeyType(15);
                                                                            }
                                                                            else
                                                                            {
                                                                                if (upper == "XMLFILE")
                                                                                {
                                                                                    SetPrimaryKeyType(16);
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (upper == "XMLBLOB")
                                                                                    {
                                                                                        SetPrimaryKeyType(17);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (upper == "JWKFILE")
                                                                                        {
                                                                                            SetPrimaryKeyType(18);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (upper == "JWKBLOB")
                                                                                            {
                                                                                                SetPrimaryKeyType(19);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (upper == "SECURITY_KEY")
                                                                                                {
                                                                                                    SetPrimaryKeyType(20);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (upper == "BCFKSFILE")
                                                                                                    {
                                                                                                        SetPrimaryKeyType(21);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        if (upper == "BCFKSBLOB")
                                                                                                        {
                                                                                                            SetPrimaryKeyType(22);
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            if (upper == "PKCS11")
                                                                                                            {
                                                                                                                SetPrimaryKeyType(23);
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                if (upper == "AUTO")
                                                                                                                {
                                                                                                                    // AUTO is the one value outside 0 to 23; it is
                                                                                                                    // stored as 99.
                                                                                                                    SetPrimaryKeyType(99);
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // The message quotes the caller's original text, not
                                                                                                                    // the upper-cased copy.
                                                                                                                    throw new EdiException("The Enum string value '" + value + "' is invalid.");
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPrimaryPassphrase()
        {
            string value = this.client.GetSslAcceptServerCert().dWh();
            return value;
        }

        public virtual void SetPrimaryPassphrase(string value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPrimaryAuthor()
        {
            string value = this.client.GetSslAcceptServerCert().dda();
            return value;
        }

        public virtual string GetPrimaryTitle()
        {
            string value = this.client.GetSslAcceptServerCert().dWo();
            return value;
        }

        public virtual string GetPrimaryNote()
        {
            string value = this.client.GetSslAcceptServerCert().dWp();
            return value;
        }

        public virtual string GetPrimarySubject()
        {
            string value = this.client.GetSslAcceptServerCert().dWv();
            return value;
        }

        public virtual string GetPrimaryIssuer()
        {
            string value = this.client.GetSslAcceptServerCert().dWz();
            return value;
        }

        public virtual void SetPrimaryIssuer(string value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetPrimarySerial()
        {
            int value = this.client.GetSslAcceptServerCert().dim();
            return value;
        }

        public virtual void SetPrimarySerial(int value)
        {
            try
            {
                this.client.GetSslAcceptServerCert().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPrimaryUsage()
        {
            string value = this.client.GetSslAcceptServerCert().did();
            return value;
        }

        /// <summary>
        /// Reports the client-authentication setting; the constructor sets it to false.
        /// </summary>
        public virtual bool IsBound()
        {
            bool value = this.client.GetSslAuthenticateClients();
            return value;
        }

        public virtual void SetBound(bool value)
        {
            try
            {
                this.client.SetSslAuthenticateClients(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each Respond overload replaces the whole secondary slot with new KeyMaterial, dropping
        /// any fields set earlier through SetSecondary members.
        /// </summary>
        public virtual void Respond()
        {
            try
            {
                this.client.SetSslCert(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(string encoded)
        {
            try
            {
                this.client.SetSslCert(new KeyMaterial(encoded));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(byte[] encoded)
        {
            try
            {
                // The bytes are copied so the stored material does not follow later changes to the
                // caller's array.
                this.client.SetSslCert(new KeyMaterial(encoded == null ? null : (byte[])encoded.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(int storeType, string store, string password, string subject)
        {
            try
            {
                this.client.SetSslCert(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(int storeType, string store, string password, string subject, string option)
        {
            try
            {
                this.client.SetSslCert(new KeyMaterial(storeType, store, password, subject, option));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(int storeType, string store, string password, byte[] subject)
        {
            try
            {
                this.client.SetSslCert(new KeyMaterial(storeType, store, password, subject == null ? null : (byte[])subject.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.client.SetSslCert(new KeyMaterial(storeType, store == null ? null : (byte[])store.Clone(), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(int storeType, byte[] store, string password, string subject, string option)
        {
            try
            {
                this.client.SetSslCert(new KeyMaterial(storeType, store == null ? null : (byte[])store.Clone(), password, subject, option));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Respond(int storeType, byte[] store, string password, byte[] subject)
        {
            try
            {
                // Both arrays are copied; null stays null.
                this.client.SetSslCert(new KeyMaterial(storeType, store == null ? null : (byte[])store.Clone(), password, subject == null ? null : (byte[])subject.Clone()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Check this before using any GetSecondary or SetSecondary field member; they throw
        /// NullReferenceException on an empty slot.
        /// </summary>
        public virtual bool IsSecondaryNull()
        {
            try
            {
                return this.client.GetSslCert() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSecondaryName()
        {
            string value = this.client.GetSslCert().dWW();
            return value;
        }

        public virtual byte[] GetSecondaryBytes()
        {
            byte[] value = this.client.GetSslCert().ddu();
            return value;
        }

        public virtual void SetSecondaryBytes(byte[] value)
        {
            try
            {
                // A copy is stored, as in the primary slot.
                this.client.GetSslCert().K(value == null ? null : (byte[])value.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSecondaryBytesRange(byte[] data, int offset, int length)
        {
            try
            {
                this.client.GetSslCert().K(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSecondaryText(string value)
        {
            try
            {
                this.client.GetSslCert().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSecondaryLabel()
        {
            string value = this.client.GetSslCert().dWi();
            return value;
        }

        public virtual string GetSecondaryTag()
        {
            string value = this.client.GetSslCert().dWm();
            return value;
        }

        public virtual void SetSecondaryRegion(string value)
        {
            try
            {
                this.client.GetSslCert().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSecondaryKind()
        {
            string value = this.client.GetSslCert().dih();
            return value;
        }

        public virtual string GetSecondaryScope()
        {
            string value = this.client.GetSslCert().dik();
            return value;
        }

        public virtual string GetSecondaryLevel()
        {
            string value = this.client.GetSslCert().diR();
            return value;
        }

        public virtual string GetSecondaryOwner()
        {
            string value = this.client.GetSslCert().dWR();
            return value;
        }

        public virtual string GetSecondarySource()
        {
            string value = this.client.GetSslCert().dWB();
            return value;
        }

        public virtual bool IsSecondaryEnabled()
        {
            bool value = this.client.GetSslCert().dWS();
            return value;
        }

        public virtual string GetSecondaryDescription()
        {
            string value = this.client.GetSslCert().dWl();
            return value;
        }

        public virtual string GetSecondaryVersion()
        {
            string value = this.client.GetSslCert().dWN();
            return value;
        }

        public virtual string GetSecondaryComment()
        {
            string value = this.client.GetSslCert().dWx();
            return value;
        }

        public virtual void SetSecondaryComment(string value)
        {
            try
            {
                this.client.GetSslCert().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetSecondaryIndex()
        {
            int value = this.client.GetSslCert().dWY();
            return value;
        }

        public virtual string GetSecondaryAlias()
        {
            string value = this.client.GetSslCert().dWa();
            return value;
        }

        public virtual string GetSecondaryFormat()
        {
            string value = this.client.GetSslCert().dWF();
            return value;
        }

        public virtual byte[] GetSecondaryRaw()
        {
            byte[] value = this.client.GetSslCert().ddS();
            return value;
        }

        public virtual void SetSecondaryRaw(byte[] value)
        {
            try
            {
                this.client.GetSslCert().H(value == null ? null : (byte[])value.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSecondaryRawRange(byte[] data, int offset, int length)
        {
            try
            {
                this.client.GetSslCert().H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSecondaryRawText(string value)
        {
            try
            {
                this.client.GetSslCert().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSecondaryFingerprint()
        {
            string value = this.client.GetSslCert().ddB();
            return value;
        }

        public virtual void SetSecondaryFingerprint(string value)
        {
            try
            {
                this.client.GetSslCert().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetSecondaryKeyType()
        {
            int value = this.client.GetSslCert().ddN();
            return value;
        }

        /// <summary>
        /// Same code-to-name table as GetPrimaryKeyTypeName, applied to the secondary slot. Keep
        /// all three slots in step.
        /// </summary>
        public virtual string GetSecondaryKeyTypeName()
        {
            try
            {
                int keyType = GetSecondaryKeyType();
                switch (keyType)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new EdiException("The Enum value '" + keyType + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Not checked against the table; only SetSecondaryKeyTypeName validates names.
        /// </summary>
        public virtual void SetSecondaryKeyType(int value)
        {
            try
            {
                this.client.GetSslCert().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Secondary-slot copy of the case-insensitive name parser. Null or unknown names throw
        /// ClientException and leave the stored type unchanged.
        /// </summary>
        public virtual void SetSecondaryKeyTypeName(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                // Culture-sensitive upper-casing, as in the primary-slot parser.
                string upper = value.ToUpper();
                if (upper == "USER")
                {
                    SetSecondaryKeyType(0);
                }
                else
                {
                    if (upper == "MACHINE")
                    {
                        SetSecondaryKeyType(1);
                    }
                    else
                    {
                        if (upper == "PFXFILE")
                        {
                            SetSecondaryKeyType(2);
                        }
                        else
                        {
                            if (upper == "PFXBLOB")
                            {
                                SetSecondaryKeyType(3);
                            }
                            else
                            {
                                if (upper == "JKSFILE")
                                {
                                    SetSecondaryKeyType(4);
                                }
                                else
                                {
                                    if (upper == "JKSBLOB")
                                    {
                                        SetSecondaryKeyType(5);
                                    }
                                    else
                                    {
                                        if (upper == "PEMKEY_FILE")
                                        {
                                            SetSecondaryKeyType(6);
                                        }
                                        else
                                        {
                                            if (upper == "PEMKEY_BLOB")
                                            {
                                                SetSecondaryKeyType(7);
                                            }
                                            else
                                            {
                                                if (upper == "PUBLIC_KEY_FILE")
                                                {
                                                    SetSecondaryKeyType(8);
                                                }
                                                else
                                                {
                                                    if (upper == "PUBLIC_KEY_BLOB")
                                                    {
                                                        SetSecondaryKeyType(9);
                                                    }
                                                    else
                                                    {
                                                        if (upper == "SSHPUBLIC_KEY_BLOB")
                                                        {
                                                            SetSecondaryKeyType(10);
                                                        }
                                                        else
                                                        {
                                                            if (upper == "P7BFILE")
                                                            {
                                                                SetSecondaryKeyType(11);
                                                            }
                                                            else
                                                            {
                                                                if (upper == "P7BBLOB")
                                                                {
                                                                    SetSecondaryKeyType(12);
                                                                }
                                                                else
                                                                {
                                                                    if (upper == "SSHPUBLIC_KEY_FILE")
                                                                    {
                                                                        SetSecondaryKeyType(13);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (upper == "PPKFILE")
                                                                        {
                                                                            SetSecondaryKeyType(14);
                                                                        }
                                                                        else
                                                                        {
                                                                            if (upper == "PPKBLOB")
                                                                            {
                                                                                SetSecondaryKeyType(15);
                                                                            }
                                                                            else
                                                                            {
                                                                                if (upper == "XMLFILE")
                                                                                {
                                                                                    SetSecondaryKeyType(16);
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (upper == "XMLBLOB")
                                                                                    {
                                                                                        SetSecondaryKeyType(17);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (upper == "JWKFILE")
                                                                                        {
                                                                                            SetSecondaryKeyType(18);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (upper == "JWKBLOB")
                                                                                            {
                                                                                                SetSecondaryKeyType(19);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (upper == "SECURITY_KEY")
                                                                                                {
                                                                                                    SetSecondaryKeyType(20);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (upper == "BCFKSFILE")
                                                                                                    {
                                                                                                        SetSecondaryKeyType(21);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        if (upper == "BCFKSBLOB")
                                                                                                        {
                                                                                                            SetSecondaryKeyType(22);
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            if (upper == "PKCS11")
                                                                                                            {
                                                                                                                SetSecondaryKeyType(23);
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                if (upper == "AUTO")
                                                                                                                {
                                                                                                                    SetSecondaryKeyType(99);
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    throw new EdiException("The Enum string value '" + value + "' is invalid.");
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSecondaryPassphrase()
        {
            string value = this.client.GetSslCert().dWh();
            return value;
        }

        public virtual void SetSecondaryPassphrase(string value)
        {
            try
            {
                this.client.GetSslCert().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSecondaryAuthor()
        {
            string value = this.client.GetSslCert().dda();
            return value;
        }

        public virtual string GetSecondaryTitle()
        {
            string value = this.client.GetSslCert().dWo();
            return value;
        }

        public virtual string GetSecondaryNote()
        {
            string value = this.client.GetSslCert().dWp();
            return value;
        }

        public virtual string GetSecondarySubject()
        {
            string value = this.client.GetSslCert().dWv();
            return value;
        }

        public virtual string GetSecondaryIssuer()
        {
            string value = this.client.GetSslCert().dWz();
            return value;
        }

        public virtual void SetSecondaryIssuer(string value)
        {
            try
            {
                this.client.GetSslCert().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetSecondarySerial()
        {
            int value = this.client.GetSslCert().dim();
            return value;
        }

        public virtual void SetSecondarySerial(int value)
        {
            try
            {
                this.client.GetSslCert().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSecondaryUsage()
        {
            string value = this.client.GetSslCert().did();
            return value;
        }

        /// <summary>
        /// The bool is read and written through the client's SSL members, not through any blocking
        /// mode, so the name does not describe what changes.
        /// </summary>
        public virtual bool IsNonBlocking()
        {
            bool value = this.client.GetUseSsl();
            return value;
        }

        public virtual void SetNonBlocking(bool value)
        {
            try
            {
                this.client.SetSslEnabled(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Check this before using any Tertiary field member; they throw NullReferenceException
        /// when the slot is empty. No whole-slot replacement is offered for this slot, so its
        /// fields are only changed in place.
        /// </summary>
        public virtual bool IsTertiaryNull()
        {
            try
            {
                return this.client.GetSslCertChain() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTertiaryName()
        {
            string value = this.client.GetSslCertChain().dWW();
            return value;
        }

        public virtual byte[] GetTertiaryBytes()
        {
            byte[] value = this.client.GetSslCertChain().ddu();
            return value;
        }

        public virtual void SetTertiaryBytes(byte[] value)
        {
            try
            {
                // Copied before storing, so the caller keeps ownership of its array.
                this.client.GetSslCertChain().K(value == null ? null : (byte[])value.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTertiaryBytesRange(byte[] data, int offset, int length)
        {
            try
            {
                this.client.GetSslCertChain().K(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTertiaryText(string value)
        {
            try
            {
                this.client.GetSslCertChain().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTertiaryLabel()
        {
            string value = this.client.GetSslCertChain().dWi();
            return value;
        }

        public virtual string GetTertiaryTag()
        {
            string value = this.client.GetSslCertChain().dWm();
            return value;
        }

        public virtual void SetTertiaryRegion(string value)
        {
            try
            {
                this.client.GetSslCertChain().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTertiaryKind()
        {
            string value = this.client.GetSslCertChain().dih();
            return value;
        }

        public virtual string GetTertiaryScope()
        {
            string value = this.client.GetSslCertChain().dik();
            return value;
        }

        public virtual string GetTertiaryLevel()
        {
            string value = this.client.GetSslCertChain().diR();
            return value;
        }

        public virtual string GetTertiaryOwner()
        {
            string value = this.client.GetSslCertChain().dWR();
            return value;
        }

        public virtual string GetTertiarySource()
        {
            string value = this.client.GetSslCertChain().dWB();
            return value;
        }

        public virtual bool IsTertiaryEnabled()
        {
            bool value = this.client.GetSslCertChain().dWS();
            return value;
        }

        public virtual string GetTertiaryDescription()
        {
            string value = this.client.GetSslCertChain().dWl();
            return value;
        }

        public virtual string GetTertiaryVersion()
        {
            string value = this.client.GetSslCertChain().dWN();
            return value;
        }

        public virtual string GetTertiaryComment()
        {
            string value = this.client.GetSslCertChain().dWx();
            return value;
        }

        public virtual void SetTertiaryComment(string value)
        {
            try
            {
                this.client.GetSslCertChain().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetTertiaryIndex()
        {
            int value = this.client.GetSslCertChain().dWY();
            return value;
        }

        public virtual string GetTertiaryAlias()
        {
            string value = this.client.GetSslCertChain().dWa();
            return value;
        }

        public virtual string GetTertiaryFormat()
        {
            string value = this.client.GetSslCertChain().dWF();
            return value;
        }

        public virtual byte[] GetTertiaryRaw()
        {
            byte[] value = this.client.GetSslCertChain().ddS();
            return value;
        }

        public virtual void SetTertiaryRaw(byte[] value)
        {
            try
            {
                this.client.GetSslCertChain().H(value == null ? null : (byte[])value.Clone());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTertiaryRawRange(byte[] data, int offset, int length)
        {
            try
            {
                this.client.GetSslCertChain().H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTertiaryRawText(string value)
        {
            try
            {
                this.client.GetSslCertChain().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTertiaryFingerprint()
        {
            string value = this.client.GetSslCertChain().ddB();
            return value;
        }

        public virtual void SetTertiaryFingerprint(string value)
        {
            try
            {
                this.client.GetSslCertChain().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetTertiaryKeyType()
        {
            int value = this.client.GetSslCertChain().ddN();
            return value;
        }

        /// <summary>
        /// Tertiary-slot copy of the code-to-name table. Only 0 to 23 and 99 map to a name.
        /// </summary>
        public virtual string GetTertiaryKeyTypeName()
        {
            try
            {
                int keyType = GetTertiaryKeyType();
                switch (keyType)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new EdiException("The Enum value '" + keyType + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The code is stored unchecked; only the name setter validates.
        /// </summary>
        public virtual void SetTertiaryKeyType(int value)
        {
            try
            {
                this.client.GetSslCertChain().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Tertiary-slot copy of the name parser. Keep the names and codes identical to the other
        /// two slots.
        /// </summary>
        public virtual void SetTertiaryKeyTypeName(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                // Culture-sensitive upper-casing, as in the other two parsers.
                string upper = value.ToUpper();
                if (upper == "USER")
                {
                    SetTertiaryKeyType(0);
                }
                else
                {
                    if (upper == "MACHINE")
                    {
                        SetTertiaryKeyType(1);
                    }
                    else
                    {
                        if (upper == "PFXFILE")
                        {
                            SetTertiaryKeyType(2);
                        }
                        else
                        {
                            if (upper == "PFXBLOB")
                            {
                                SetTertiaryKeyType(3);
                            }
                            else
                            {
                                if (upper == "JKSFILE")
                                {
                                    SetTertiaryKeyType(4);
                                }
                                else
                                {
                                    if (upper == "JKSBLOB")
                                    {
                                        SetTertiaryKeyType(5);
                                    }
                                    else
                                    {
                                        if (upper == "PEMKEY_FILE")
                                        {
                                            SetTertiaryKeyType(6);
                                        }
                                        else
                                        {
                                            if (upper == "PEMKEY_BLOB")
                                            {
                                                SetTertiaryKeyType(7);
                                            }
                                            else
                                            {
                                                if (upper == "PUBLIC_KEY_FILE")
                                                {
                                                    SetTertiaryKeyType(8);
                                                }
                                                else
                                                {
                                                    if (upper == "PUBLIC_KEY_BLOB")
                                                    {
                                                        SetTertiaryKeyType(9);
                                                    }
                                                    else
                                                    {
                                                        if (upper == "SSHPUBLIC_KEY_BLOB")
                                                        {
                                                            SetTertiaryKeyType(10);
                                                        }
                                                        else
                                                        {
                                                            if (upper == "P7BFILE")
                                                            {
                                                                SetTertiaryKeyType(11);
                                                            }
                                                            else
                                                            {
                                                                if (upper == "P7BBLOB")
                                                                {
                                                                    SetTertiaryKeyType(12);
                                                                }
                                                                else
                                                                {
                                                                    if (upper == "SSHPUBLIC_KEY_FILE")
                                                                    {
                                                                        SetTertiaryKeyType(13);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (upper == "PPKFILE")
                                                                        {
                                                                            SetTertiaryKeyType(14);
                                                                        }
                                                                        else
                                                                        {
                                                                            if (upper == "PPKBLOB")
                                                                            {
                                                                                SetTertiaryKeyType(15);
                                                                            }
                                                                            else
                                                                            {
                                                                                if (upper == "XMLFILE")
                                                                                {
                                                                                    SetTertiaryKeyType(16);
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (upper == "XMLBLOB")
                                                                                    {
                                                                                        SetTertiaryKeyType(17);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (upper == "JWKFILE")
                                                                                        {
                                                                                            SetTertiaryKeyType(18);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (upper == "JWKBLOB")
                                                                                            {
                                                                                                SetTertiaryKeyType(19);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (upper == "SECURITY_KEY")
                                                                                                {
                                                                                                    SetTertiaryKeyType(20);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (upper == "BCFKSFILE")
                                                                                                    {
                                                                                                        SetTertiaryKeyType(21);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        if (upper == "BCFKSBLOB")
                                                                                                        {
                                                                                                            SetTertiaryKeyType(22);
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            if (upper == "PKCS11")
                                                                                                            {
                                                                                                                SetTertiaryKeyType(23);
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                if (upper == "AUTO")
                                                                                                                {
                                                                                                                    SetTertiaryKeyType(99);
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    throw new EdiException("The Enum string value '" + value + "' is invalid.");
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTertiaryPassphrase()
        {
            string value = this.client.GetSslCertChain().dWh();
            return value;
        }

        public virtual void SetTertiaryPassphrase(string value)
        {
            try
            {
                this.client.GetSslCertChain().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTertiaryAuthor()
        {
            string value = this.client.GetSslCertChain().dda();
            return value;
        }

        public virtual string GetTertiaryTitle()
        {
            string value = this.client.GetSslCertChain().dWo();
            return value;
        }

        public virtual string GetTertiaryNote()
        {
            string value = this.client.GetSslCertChain().dWp();
            return value;
        }

        public virtual string GetTertiarySubject()
        {
            string value = this.client.GetSslCertChain().dWv();
            return value;
        }

        public virtual string GetTertiaryIssuer()
        {
            string value = this.client.GetSslCertChain().dWz();
            return value;
        }

        public virtual void SetTertiaryIssuer(string value)
        {
            try
            {
                this.client.GetSslCertChain().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetTertiarySerial()
        {
            int value = this.client.GetSslCertChain().dim();
            return value;
        }

        public virtual void SetTertiarySerial(int value)
        {
            try
            {
                this.client.GetSslCertChain().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetTertiaryUsage()
        {
            string value = this.client.GetSslCertChain().did();
            return value;
        }

        /// <summary>
        /// Reads and writes the client's TCP setting, not a multicast option.
        /// </summary>
        public virtual bool IsMulticast()
        {
            bool value = this.client.GetUseTcp();
            return value;
        }

        public virtual void SetMulticast(bool value)
        {
            try
            {
                this.client.SetUseTcp(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The client is used through its Css type here. If client is not a Css, the cast throws
        /// InvalidCastException, which the catch below does not wrap.
        /// </summary>
        public virtual void Commit()
        {
            try
            {
                ((Css)this.client).K();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string Lookup(string name)
        {
            try
            {
                return this.client.ddB(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Uses the same Css cast as Commit and has the same cast failure.
        /// </summary>
        public virtual void Rollback()
        {
            try
            {
                ((Css)this.client).b();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Reset()
        {
            try
            {
                this.client.ph();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls the client's Reset; Reset on this class calls a different member, so the two names
        /// are not interchangeable.
        /// </summary>
        public virtual void Close()
        {
            try
            {
                this.client.Reset();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Shutdown()
        {
            try
            {
                this.client.fK();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// This is the call that hands a message to the client's SendMessage; facility and severity
        /// are passed on unchecked.
        /// </summary>
        public virtual void Configure(int facility, int severity, string message)
        {
            try
            {
                this.client.SendMessage(facility, severity, message);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each Relay method forwards to the listener only when one was supplied. With no listener
        /// the event is dropped silently, and listener exceptions go back to the caller unchanged.
        /// </summary>
        public virtual void RelayReceived(string source, int first, int second, string text)
        {
            if (this.listener != null)
            {
                this.listener.C(source, first, second, text);
            }
        }

        public virtual void RelayError(string source, int code, string text)
        {
            if (this.listener != null)
            {
                this.listener.D(source, code, text);
            }
        }

        public virtual void RelayStatus(string source, int first, int second, string text)
        {
            if (this.listener != null)
            {
                this.listener.e(source, first, second, text);
            }
        }

        public virtual void RelayClose(int code, string text)
        {
            if (this.listener != null)
            {
                this.listener.V(code, text);
            }
        }

        /// <summary>
        /// All arguments are passed on in the same order the listener takes them; data is not
        /// copied, so the listener shares the caller's array.
        /// </summary>
        public virtual void RelayFrame(int code, string source, int port, string field1, string field2, string field3, string field4, bool flag, byte[] data, string text, int count)
        {
            if (this.listener != null)
            {
                this.listener.l(code, source, port, field1, field2, field3, field4, flag, data, text, count);
            }
        }

        public virtual void RelayChunk(string source, int code, byte[] data, string field1, string field2, string field3, bool[] flags)
        {
            if (this.listener != null)
            {
                this.listener.f(source, code, data, field1, field2, field3, flags);
            }
        }

        public virtual void RelayBlock(string source, int code, byte[] data, string field1, string field2, string field3, bool[] flags)
        {
            if (this.listener != null)
            {
                this.listener.b(source, code, data, field1, field2, field3, flags);
            }
        }

        public virtual void RelayEvent(string source, int code, string text)
        {
            if (listener != null)
            {
                this.listener.p(source, code, text);
            }
        }
        #endregion

        /// <summary>
        /// Null before construction and after Dispose; set once in the constructor, and left null
        /// if construction fails.
        /// </summary>
        private SyslogClient client = null;
		/// <summary>
		/// Optional; a null listener just turns the Relay methods into no-ops.
		/// </summary>
		private SyslogListener listener = null;
	}
}
