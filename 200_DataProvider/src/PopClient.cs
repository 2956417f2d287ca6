using System;

#pragma warning disable 1591

namespace DataProvider
{
	internal class SessionAdapter : SessionBase, IChunkSink, System.IDisposable
	{

		#region Basics


		public SessionAdapter() : this(null, null)
		{
		}

		public SessionAdapter(IMessageListener a) : this(a, null)
		{
		}

		/// <summary>
		///  The session instance
		/// </summary>
		private As3Session c_client = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IMessageListener message_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public SessionAdapter(IMessageListener c, object m)
		{
			message_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument, so the component is never built with null there.
				c_client = new As3Session(this, m == null ? this : m);
				// Defaults are applied in this order right after construction. If one setter
				// throws ArchiveException, the ones after it are skipped and the component keeps
				// whatever was set up to that point.
				c_client.ApplyText("1.0");
				c_client.SetReceivedFileName("");
				c_client.SetPendingText("");
				c_client.SetActive(true);
				c_client.SetPassword("");
				c_client.SetCharset("");
				c_client.SetLocalName("");
				c_client.SetRequestBody(new byte[0]);
				c_client.SetRequestHeaders("");
				c_client.SetRetryCount(0);
				c_client.SetRetryCount2(3);
				c_client.SetSocketTimeout(60);
				c_client.SetServerName("");
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a second Dispose call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_client != null)
			{
				c_client.Dispose();
				c_client = null;
			}
		}

		#endregion

		#region Interface
		/// <summary>
		/// The component's ArchiveException is rethrown as AbortException with the original as its
		/// argument. Callers only need to handle AbortException.
		/// </summary>
		public void AddSegment(string c_prop)
		{
			try
			{
				c_client.ApplyCertificate(new CertStoreSettings(c_prop));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public void AddRecord(int c_type, string c_filename, string c_url, string c_password)
		{
			try
			{
				c_client.ApplyCertificate(new CertStoreSettings(c_type, c_filename, c_url, c_password));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The configuration string goes to the component unchanged, and its reply comes back
		/// unchanged.
		/// </summary>
		public string QueryValue(string c_config)
		{
			try
			{
				return c_client.ApplyConfigSetting(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnStatus(string source, int code, string text)
		{
			if (message_callback != null)
			{
				message_callback.c(source, code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPayload(string name, string path, bool flag, long size, string info)
		{
			if (message_callback != null)
			{
				message_callback.D(name, path, flag, size, info);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnCount(int count)
		{
			if (message_callback != null)
			{
				message_callback.u(count);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnCode(int code, string text)
		{
			if (message_callback != null)
			{
				message_callback.D(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBinary(string name, byte[] data)
		{
			if (message_callback != null)
			{
				message_callback.b(name, data);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEvent(int code, string text)
		{
			if (message_callback != null)
			{
				message_callback.q(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnFile(string name, string path, string type, byte[] data)
		{
			if (message_callback != null)
			{
				message_callback.p(name, path, type, data);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEnvelope(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			if (message_callback != null)
			{
				message_callback.b(data, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnMessage(string message)
		{
			if (message_callback != null)
			{
				message_callback.b(message);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnIndex(int index)
		{
			if (message_callback != null)
			{
				message_callback.e(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnTransfer(int direction, long offset, int length, byte[] data)
		{
			if (message_callback != null)
			{
				message_callback.m(direction, offset, length, data);
			}
		}
		#endregion
	}

	internal class ReceiptAdapter : ReceiptBase, IChunkSink, System.IDisposable
	{

		#region Basics


		public ReceiptAdapter() : this(null, null)
		{
		}

		public ReceiptAdapter(IReceiptListener a) : this(a, null)
		{
		}

		/// <summary>
		///  The session instance
		/// </summary>
		private As3ExtendedSession c_client = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IReceiptListener receipt_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public ReceiptAdapter(IReceiptListener c, object m)
		{
			receipt_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				this.c_client = new As3ExtendedSession(this, m == null ? this : m);
				this.c_client.SetLocation("");
				this.c_client.SetLabel("");
				this.c_client.SetVersion("1.0");
				// The cast selects the CipherSettings member, not the SetLocation called just
				// above. The two calls set different values, "" and "3DES".
				this.c_client.g(0);
				((CipherSettings)this.c_client).SetLocation("3DES");
				this.c_client.E("");
				// This value is handed to the component as one literal string. Its parts are
				// separated by ";" and ",".
				this.c_client.A("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
				this.c_client.z("");
				this.c_client.tr("");
				this.c_client.SetEngineActive(true);
				this.c_client.SetCredential("");
				this.c_client.SetEncoding("");
				this.c_client.SetLocalAlias("");
				this.c_client.to("sha-256");
				this.c_client.SZ(0);
				this.c_client.SetRetryLimit(3);
				this.c_client.tm("");
				this.c_client.SetTimeout(60);
				this.c_client.SetRemoteName("");
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.c_client != null)
			{
				this.c_client.Dispose();
				this.c_client = null;
			}
		}

		#endregion

		#region Interface
		/// <summary>
		/// ArchiveException from the component is rethrown as AbortException with the original as
		/// its argument.
		/// </summary>
		public void AddEntry(string c_prop)
		{
			try
			{
				this.c_client.SetCertificate(new CertStoreSettings(c_prop));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public void AddRecord(int c_type, string c_filename, string c_url, string c_password)
		{
			try
			{
				this.c_client.SetCertificate(new CertStoreSettings(c_type, c_filename, c_url, c_password));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public string QueryValue(string c_config)
		{
			try
			{
				return this.c_client.ResolveOptionValue(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptStatus(string source, int code, string text)
		{
			if (receipt_callback != null)
			{
				receipt_callback.Q(source, code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptPayload(string name, string path, bool flag, long size, string info)
		{
			if (receipt_callback != null)
			{
				receipt_callback.Q(name, path, flag, size, info);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptCount(int count)
		{
			if (receipt_callback != null)
			{
				receipt_callback.c(count);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptCode(int code, string text)
		{
			if (receipt_callback != null)
			{
				receipt_callback.I(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptBinary(string name, byte[] data)
		{
			if (receipt_callback != null)
			{
				receipt_callback.O(name, data);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptEvent(int code, string text)
		{
			if (receipt_callback != null)
			{
				receipt_callback.s(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEnvelope(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			if (receipt_callback != null)
			{
				receipt_callback.r(data, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnMessage(string message)
		{
			if (receipt_callback != null)
			{
				receipt_callback.q(message);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptIndex(int index)
		{
			if (receipt_callback != null)
			{
				receipt_callback.l(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnReceiptTransfer(int direction, long offset, int length, byte[] data)
		{
			if (receipt_callback != null)
			{
				receipt_callback.D(direction, offset, length, data);
			}
		}
		#endregion
	}

	internal class UserMessageAdapter : ClientEventListener, IChunkSink, System.IDisposable
	{

		#region Basics


		public UserMessageAdapter() : this(null, null)
		{
		}

		public UserMessageAdapter(IUserMessageListener a) : this(a, null)
		{
		}

		/// <summary>
		///  The client configuration instance
		/// </summary>
		private As4ClientConfiguration c_client = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IUserMessageListener user_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public UserMessageAdapter(IUserMessageListener c, object m)
		{
			user_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				this.c_client = new As4ClientConfiguration(this, m == null ? this : m);
				this.c_client.SetServiceAgreementRef("");
				this.c_client.SetLocalEndpoint("");
				this.c_client.SetProfileFlags(0);
				this.c_client.SetConversationIdValue("");
				this.c_client.SetEncryptionAlgorithm("AES128GCM");
				this.c_client.SetPayloadPath("");
				this.c_client.SetLogDirectory("");
				this.c_client.SetMpc("");
				this.c_client.SetProfile(0);
				this.c_client.SetReceiptLevel(0);
				this.c_client.SetRefToMessageId("");
				// SignalAdapter sets the same service and action URI defaults. Both adapters start
				// from the same values.
				this.c_client.SetServiceName("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
				this.c_client.SetActionName("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
				this.c_client.SetServiceType("");
				this.c_client.SetSignerHashAlgorithm("sha-256");
				this.c_client.SZ(0);
				this.c_client.cL(60);
				this.c_client.SetAuthHeader("");
				this.c_client.SetMaxRetries(0);
				this.c_client.SetProxyUser("");
				this.c_client.pq("");
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.c_client != null)
			{
				this.c_client.Dispose();
				this.c_client = null;
			}
		}

		#endregion

		#region Interface
		/// <summary>
		/// ArchiveException from the component is rethrown as AbortException with the original as
		/// its argument.
		/// </summary>
		public void AddEntry(string c_prop)
		{
			try
			{
				this.c_client.cc(new CertStoreSettings(c_prop));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public void AddRecord(int c_type, string c_filename, string c_url, string c_password)
		{
			try
			{
				this.c_client.cc(new CertStoreSettings(c_type, c_filename, c_url, c_password));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public string QueryValue(string c_config)
		{
			try
			{
				return this.c_client.HandleSetting(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserStatus(int code, string text)
		{
			if (user_callback != null)
			{
				user_callback.d(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserCode(int code, string text)
		{
			if (user_callback != null)
			{
				user_callback.R(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserIndex(int index)
		{
			if (user_callback != null)
			{
				user_callback.D(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserLabel(int code, string text)
		{
			if (user_callback != null)
			{
				user_callback.X(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserPair(string name, string value)
		{
			if (user_callback != null)
			{
				user_callback.W(name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserNote(string name, string value)
		{
			if (user_callback != null)
			{
				user_callback.G(name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserRecord(string id, string name, string type, string value)
		{
			if (user_callback != null)
			{
				user_callback.U(id, name, type, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserDetail(string id, string name, string type, string value, string info, bool flag)
		{
			if (user_callback != null)
			{
				user_callback.Q(id, name, type, value, info, flag);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserPayload(string id, string name, string type, byte[] data)
		{
			if (user_callback != null)
			{
				user_callback.A(id, name, type, data);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEnvelope(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			if (user_callback != null)
			{
				user_callback.V(data, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnMessage(string message)
		{
			if (user_callback != null)
			{
				user_callback.b(message);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserOrdinal(int index)
		{
			if (user_callback != null)
			{
				user_callback.q(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserBatch(string id, string[] values, string type, bool[] flags)
		{
			// The flags array is passed by reference, so the listener's writes reach the
			// component.
			if (user_callback != null)
			{
				user_callback.V(id, values, type, flags);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnUserTransfer(int direction, long offset, int length, byte[] data)
		{
			if (user_callback != null)
			{
				user_callback.m(direction, offset, length, data);
			}
		}
		#endregion
	}

	internal class SignalAdapter : ServerEventListener, System.IDisposable
	{

		#region Basics


		public SignalAdapter() : this(null, null)
		{
		}

		public SignalAdapter(ISignalListener a) : this(a, null)
		{
		}

		/// <summary>
		///  The server configuration instance
		/// </summary>
		private As4ServerConfiguration c_client = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private ISignalListener signal_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public SignalAdapter(ISignalListener c, object m)
		{
			signal_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_client = new As4ServerConfiguration(this, m == null ? this : m);
				c_client.SetServiceAgreementRef("");
				c_client.SetLocalEndpoint("");
				c_client.SetConversationIdValue("");
				c_client.SetEncryptionAlgorithm("AES128GCM");
				c_client.SetPayloadPath("");
				c_client.SetLogDirectory("");
				c_client.SetMpc("");
				c_client.SetProfile(0);
				c_client.SetReceiptLevel(0);
				c_client.SetRefToMessageId("");
				c_client.WriteOutput("");
				c_client.SetServiceName("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
				c_client.SetActionName("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
				c_client.SetServiceType("");
				c_client.SetSignerHashAlgorithm("sha-256");
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_client != null)
			{
				c_client.Dispose();
				c_client = null;
			}
		}

		#endregion

		#region Interface

		/// <summary>
		/// ArchiveException from the component is rethrown as AbortException with the original as
		/// its argument.
		/// </summary>
		public string QueryValue(string c_config)
		{
			try
			{
				return c_client.HandleSetting(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSignalCode(int code, string text)
		{
			if (signal_callback != null)
			{
				signal_callback.U(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSignalText(string name, string value)
		{
			if (signal_callback != null)
			{
				signal_callback.A(name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSignalRecord(string id, string name, string type, string value)
		{
			if (signal_callback != null)
			{
				signal_callback.U(id, name, type, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSignalPayload(string id, string name, string type, byte[] data)
		{
			if (signal_callback != null)
			{
				signal_callback.A(id, name, type, data);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSignalBatch(string id, string[] values, string type, bool[] flags)
		{
			if (signal_callback != null)
			{
				signal_callback.V(id, values, type, flags);
			}
		}
		#endregion
	}

	internal class EndpointAdapter : IWriterListener, IChunkSink, System.IDisposable
	{

		#region Basics


		public EndpointAdapter() : this(null, null)
		{
		}

		public EndpointAdapter(IEndpointListener a) : this(a, null)
		{
		}

		/// <summary>
		///  The writer instance
		/// </summary>
		private AtomWriter c_writer = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IEndpointListener endpoint_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public EndpointAdapter(IEndpointListener c, object m)
		{
			endpoint_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_writer = new AtomWriter(this, m == null ? this : m);
				c_writer.pf("");
				c_writer.Se("");
				c_writer.pe(0);
				c_writer.pC(0);
				c_writer.fL("");
				c_writer.Sb("");
				c_writer.SetLanguage("");
				c_writer.SZ(0);
				c_writer.cL(60);
				c_writer.pY(0L);
				c_writer.SetBaseUri("");
				c_writer.Su("");
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_writer != null)
			{
				c_writer.Dispose();
				c_writer = null;
			}
		}

		#endregion

		#region Interface
		/// <summary>
		/// ArchiveException from the writer is rethrown as AbortException with the original as its
		/// argument.
		/// </summary>
		public void AddEntry(string c_prop)
		{
			try
			{
				c_writer.cc(new CertStoreSettings(c_prop));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public void AddRecord(int c_type, string c_filename, string c_url, string c_password)
		{
			try
			{
				c_writer.cc(new CertStoreSettings(c_type, c_filename, c_url, c_password));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public string QueryValue(string c_config)
		{
			try
			{
				return c_writer.GetAttributeValue(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointCode(int code, string text)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.t(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointStatus(string source, int code, string text)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.p(source, code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointNote(int code, string text)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.r(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointIndex(int index)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.Q(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointLabel(int code, string text)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.w(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointUrl(string name, string value)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.y(name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointCount(int code, string name, string value)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.m(code, name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointFlags(string name, bool[] flags)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.C(name, flags);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointRecord(string id, string name, string type, string value, string info, bool flag)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.P(id, name, type, value, info, flag);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEnvelope(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.p(data, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnMessage(string message)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.r(message);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointOrdinal(int index)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.a(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointMark(string source, int code, string text)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.N(source, code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEndpointTransfer(int direction, long offset, int length, byte[] data)
		{
			if (endpoint_callback != null)
			{
				endpoint_callback.I(direction, offset, length, data);
			}
		}
		#endregion
	}

	internal class SubmissionAdapter : IFieldLog, IBoxApiSession, IChunkSink, System.IDisposable
	{

		#region Basics


		public SubmissionAdapter() : this(null, null)
		{
		}

		/// <summary>
		/// The constructor method, provides the basic initialization.
		/// </summary>
		public SubmissionAdapter(ISubmissionListener c) : this(c, null)
		{
		}

		/// <summary>
		///  The file client instance
		/// </summary>
		private BoxFileClient c_filter = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private ISubmissionListener submission_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public SubmissionAdapter(ISubmissionListener c, object d)
		{
			submission_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_filter = new BoxFileClient(this, d == null ? this : d);
				c_filter.SetAccessToken("");
				((TransferBase)c_filter).SetEncryptionAlgorithm(0);
				((TransferBase)c_filter).SetLocalFile("");
				c_filter.SetOverwrite(false);
				c_filter.SZ(0);
				c_filter.cL(60);
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_filter != null)
			{
				c_filter.Dispose();
				c_filter = null;
			}
		}

		#endregion

		#region Interface
		/// <summary>
		/// ArchiveException from the client is rethrown as AbortException with the original as its
		/// argument.
		/// </summary>
		public void AddEntry(string c_prop)
		{
			try
			{
				c_filter.cc(new CertStoreSettings(c_prop));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public void AddRecord(int c_type, string c_filename, string c_url, string c_password)
		{
			try
			{
				c_filter.cc(new CertStoreSettings(c_type, c_filename, c_url, c_password));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public string QueryValue(string c_config)
		{
			try
			{
				return c_filter.ProcessOption(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitIndex(int index)
		{
			if (submission_callback != null)
			{
				submission_callback.U(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitLabel(int code, string text)
		{
			if (submission_callback != null)
			{
				submission_callback.j(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnChunkProgress(int current, int total, bool[] cancel)
		{
			// The cancel array is passed by reference. A value the listener writes into it is
			// visible to the component after this call returns.
			if (submission_callback != null)
			{
				submission_callback.d(current, total, cancel);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitPair(string name, string value)
		{
			if (submission_callback != null)
			{
				submission_callback.x(name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitRecord(int code, string name, string value)
		{
			if (submission_callback != null)
			{
				submission_callback.R(code, name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitDetail(string id, string name, int size, string type, string path, string info)
		{
			if (submission_callback != null)
			{
				submission_callback.j(id, name, size, type, path, info);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitRange(int direction, long transferred, long total, int percent)
		{
			if (submission_callback != null)
			{
				submission_callback.I(direction, transferred, total, percent);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitFull(string id, string name, string type, int kind, string created, string modified, long size, string path, string parentId, string owner, bool shared, string info)
		{
			if (submission_callback != null)
			{
				submission_callback.p(id, name, type, kind, created, modified, size, path, parentId, owner, shared, info);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEnvelope(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			if (submission_callback != null)
			{
				submission_callback.d(data, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnMessage(string message)
		{
			if (submission_callback != null)
			{
				submission_callback.A(message);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitCount(int count)
		{
			if (submission_callback != null)
			{
				submission_callback.V(count);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnSubmitTransfer(int direction, long offset, int length, byte[] data)
		{
			if (submission_callback != null)
			{
				submission_callback.O(direction, offset, length, data);
			}
		}
		#endregion
	}

	internal class MessagePartAdapter : PartBase, IBlockWriter, System.IDisposable
	{

		#region Basics


		public MessagePartAdapter() : this(null, null)
		{
		}

		public MessagePartAdapter(IPartListener a) : this(a, null)
		{
		}

		/// <summary>
		///  The part engine instance
		/// </summary>
		private PartEngine reqc_client = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IPartListener part_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public MessagePartAdapter(IPartListener c, object m)
		{
			this.part_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				this.reqc_client = new PartEngine(this, m == null ? this : m);
				this.reqc_client.bhX("");
				this.reqc_client.p("");
				this.reqc_client.g("");
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.reqc_client != null)
			{
				this.reqc_client.Dispose();
				this.reqc_client = null;
			}
		}

		#endregion

		#region Interface

		/// <summary>
		/// ArchiveException from the engine is rethrown as AbortException with the original as its
		/// argument.
		/// </summary>
		public string QueryValue(string c_config)
		{
			try
			{
				return this.reqc_client.cJ(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPartFlags(int index, bool[] flags)
		{
			if (part_callback != null)
			{
				part_callback.I(index, flags);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPartIndex(int index)
		{
			if (part_callback != null)
			{
				part_callback.p(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPartDetail(string name, int index, int count, string type, bool[] flags)
		{
			if (part_callback != null)
			{
				part_callback.V(name, index, count, type, flags);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPartList(string[] names, bool[] flags)
		{
			if (part_callback != null)
			{
				part_callback.O(names, flags);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPartBlock(byte[] data, string name, long offset, int length)
		{
			if (part_callback != null)
			{
				part_callback.V(data, name, offset, length);
			}
		}
		#endregion
	}

	internal class KeyStoreAdapter : KeyStoreBase, System.IDisposable
	{

		#region Basics


		public KeyStoreAdapter() : this(null, null)
		{
		}

		/// <summary>
		/// The constructor method, provides the basic initialization.
		/// </summary>
		public KeyStoreAdapter(IHeaderWriter a) : this(a, null)
		{
		}

		/// <summary>
		/// Certificate client instance
		/// </summary>
		private ICertificateCallback c_client = null;

		/// <summary>
		/// Listener instance reference
		/// </summary>
		private IHeaderWriter c_provider = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public KeyStoreAdapter(IHeaderWriter a, object c)
		{
			c_provider = a;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_client = new ICertificateCallback(this, c == null ? this : c);
				c_client.T(StringHelper.rZ("MY"));
				c_client.m("");
				c_client.d(0);
				c_client.dd("PFX");
				c_client.dG(true);
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The destructor (free associated resources)
		/// </summary>
		public void Dispose()
		{
			// The field is set to null after disposal, so a repeated call does nothing.
			if (c_client != null)
			{
				c_client.Dispose();
				c_client = null;
			}
		}


		#endregion

		#region public Interface
		/// <summary>
		/// This replaces the listener given at construction. Events raised after this call go only
		/// to the new listener, and passing null silences them.
		/// </summary>
		public void AttachListener(IHeaderWriter a)
		{
			c_provider = a;
		}

		public void AddBlob(byte[] binPfx)
		{
			try
			{
				// The caller's array is copied, so changing it after this call does not affect
				// what was handed over. A null argument is passed through as null.
				c_client.W(new CertStoreSettings(binPfx != null ? (byte[])binPfx.Clone() : null));
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		/// <summary>
		/// ArchiveException from the component is rethrown as AbortException with the original as
		/// its argument.
		/// </summary>
		public void AddRecord(int a_type, string a_fname, string a_url, string a_pass)
		{
			try
			{
				c_client.W(new CertStoreSettings(a_type, a_fname, a_url, a_pass));
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		public void AddFullRecord(int a_type, string a_fname, string a_url, string a_pass, string a_extra)
		{
			try
			{
				c_client.W(new CertStoreSettings(a_type, a_fname, a_url, a_pass, a_extra));
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		/// <summary>
		/// The getters have no try/catch. Any exception from the component reaches the caller
		/// unwrapped, unlike the other methods of this class.
		/// </summary>
		public string GetAlias()
		{
			string ret_val = c_client.j().Rv();
			return ret_val;
		}

		public string GetAction()
		{
			string ret_val = c_client.j().XW();
			return ret_val;
		}

		public string GetProvider()
		{
			string ret_val = c_client.j().Xo();
			return ret_val;
		}

		public string GetService()
		{
			string ret_val = c_client.j().Rz();
			return ret_val;
		}

		public string GetIdentity()
		{
			string ret_val = c_client.j().RE();
			return ret_val;
		}

		public string GetLabel()
		{
			string ret_val = c_client.j().XC();
			return ret_val;
		}

		public string GetSource()
		{
			string ret_val = c_client.j().Xz();
			return ret_val;
		}

		public void AddBytes(byte[] a)
		{
			try
			{
				c_client.T(a);
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		public void AddText(string a)
		{
			try
			{
				// The text is converted to bytes by CryptoHelper.A, using the value c_client.fD()
				// returns at the time of the call, and then goes to the same T call as AddBytes.
				c_client.T(CryptoHelper.A(a, c_client.fD()));
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		/// <summary>
		/// This overrides the d(0) default set in the constructor.
		/// </summary>
		public void SetDepth(int a)
		{
			try
			{
				c_client.d(a);
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		public string QueryValue(string c_prop)
		{
			try
			{
				return c_client.cJ(c_prop);
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		public string GetOutput()
		{
			try
			{
				return c_client.Ox();
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}

		/// <summary>
		/// ArchiveException from the component is rethrown as AbortException with the original as
		/// its argument.
		/// </summary>
		public void Finish()
		{
			try
			{
				c_client.z();
			}
			catch (ArchiveException e)
			{
				throw new AbortException(e);
			}
		}
		#endregion
		/// <summary>
		/// Forwards a key block to the listener.
		/// </summary>
		public virtual void OnKeyBlock(byte[] data, string subject, string issuer, string serial, int size, int key)
		{
			if (c_provider != null)
			{
				c_provider.OnDataChunk(data, subject, issuer, serial, size, key);
			}
		}

		/// <summary>
		/// Forwards a key file to the listener.
		/// </summary>
		public virtual void OnKeyFile(byte[] data, string subject, string issuer, string serial, bool flag)
		{
			if (c_provider != null)
			{
				c_provider.AddCertificate(data, subject, issuer, serial, flag);
			}
		}

		/// <summary>
		/// Forwards a key index to the listener.
		/// </summary>
		public virtual void OnKeyIndex(int size, string key)
		{
			if (c_provider != null)
			{
				c_provider.OnLog(size, key);
			}
		}

		/// <summary>
		/// Forwards a key record to the listener.
		/// </summary>
		public virtual void OnKeyRecord(string name, int code, string text, int level)
		{
			if (c_provider != null)
			{
				c_provider.OnWarning(name, code, text, level);
			}
		}

		/// <summary>
		/// Forwards a key pair to the listener.
		/// </summary>
		public virtual void OnKeyPair(int size, string key, string value)
		{
			if (c_provider != null)
			{
				c_provider.OnStatus(size, key, value);
			}
		}

		/// <summary>
		/// Forwards a key text to the listener.
		/// </summary>
		public virtual void OnKeyText(string text)
		{
			if (c_provider != null)
			{
				c_provider.OnText(text);
			}
		}
	}

	internal class EncryptionAdapter : IStatusLog, IChunkSink, System.IDisposable
	{

		#region Basics


		public EncryptionAdapter() : this(null, null)
		{
		}

		/// <summary>
		/// The constructor method, provides the basic initialization.
		/// </summary>
		public EncryptionAdapter(IListSink c) : this(c, null)
		{
		}

		/// <summary>
		/// The transfer client instance
		/// </summary>
		private TransferClient c_container = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IListSink list_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public EncryptionAdapter(IListSink c, object m)
		{
			list_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_container = new TransferClient(this, m == null ? this : m);
				c_container.SetLocalPath("");
				c_container.SetTimeout(0);
				c_container.AddLocalFile("");
				c_container.SetOverwrite(false);
				c_container.SetRemoteFile("");
				c_container.SetRemoteDirectory("");
				c_container.SetLogLevel(0);
				c_container.cL(60);
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_container != null)
			{
				c_container.Dispose();
				c_container = null;
			}
		}

		#endregion

		#region Interface
		/// <summary>
		/// ArchiveException from the client is rethrown as AbortException with the original as its
		/// argument.
		/// </summary>
		public void AddText(string c_prop)
		{
			try
			{
				c_container.SetProxySettings(new CertStoreSettings(c_prop));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public void AddRecord(int c_type, string c_filename, string c_url, string c_password)
		{
			try
			{
				c_container.SetProxySettings(new CertStoreSettings(c_type, c_filename, c_url, c_password));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public string QueryValue(string c_config)
		{
			try
			{
				return c_container.GetSetting(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEncryptedFile(string path, bool isDirectory, long size, string info)
		{
			if (list_callback != null)
			{
				list_callback.ei(path, isDirectory, size, info);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEncIndex(int index)
		{
			if (list_callback != null)
			{
				list_callback.S(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEncLabel(int code, string text)
		{
			if (list_callback != null)
			{
				list_callback.be(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEncPair(int code, string name, string value)
		{
			if (list_callback != null)
			{
				list_callback.k(code, name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEncRange(int direction, long transferred, long total, int percent)
		{
			if (list_callback != null)
			{
				list_callback.bh(direction, transferred, total, percent);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEnvelope(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			if (list_callback != null)
			{
				list_callback.R(data, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnMessage(string message)
		{
			if (list_callback != null)
			{
				list_callback.Z(message);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEncCount(int count)
		{
			if (list_callback != null)
			{
				list_callback.bu(count);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEncTransfer(int direction, long offset, int length, byte[] data)
		{
			if (list_callback != null)
			{
				list_callback.R(direction, offset, length, data);
			}
		}
		#endregion
	}

	internal class PemEncoderAdapter : PemBase, System.IDisposable
	{

		#region Basics


		public PemEncoderAdapter() : this(null, null)
		{
		}

		/// <summary>
		/// The constructor method, provides the basic initialization.
		/// </summary>
		public PemEncoderAdapter(IPemListener a) : this(a, null)
		{
		}

		/// <summary>
		/// PEM engine instance
		/// </summary>
		private PemEngine c_client = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IPemListener pem_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public PemEncoderAdapter(IPemListener a, object c)
		{
			pem_callback = a;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_client = new PemEngine(this, c == null ? this : c);
				c_client.F(false);
				c_client.W(new byte[0]);
				c_client.B(false);
				c_client.Y("3DES");
				c_client.z(1);
				c_client.DW("");
				c_client.DY(new byte[0]);
				c_client.DE("");
				c_client.DF("PEM");
				c_client.E("SHA256");
				c_client.A(false);
				c_client.s(false);
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_client != null)
			{
				c_client.Dispose();
				c_client = null;
			}
		}

		#endregion

		#region Interface

		/// <summary>
		/// ArchiveException from the engine is rethrown as AbortException with the original as its
		/// argument.
		/// </summary>
		public string QueryValue(string c_config)
		{
			try
			{
				return c_client.cJ(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPemIndex(int code, string text)
		{
			if (pem_callback != null)
			{
				pem_callback.c(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPemPair(int code, string name, string value)
		{
			if (pem_callback != null)
			{
				pem_callback.d(code, name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPemRecord(string id, string name, string type, string value)
		{
			if (pem_callback != null)
			{
				pem_callback.I(id, name, type, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnPemBlock(string id, string name, string type, byte[] data)
		{
			if (pem_callback != null)
			{
				pem_callback.O(id, name, type, data);
			}
		}
		#endregion
	}

	internal class RetryAdapter : RetryBase, IRetryNotifier, System.IDisposable
	{

		#region Basics


		public RetryAdapter() : this(null, null)
		{
		}

		/// <summary>
		/// The constructor method, provides the basic initialization.
		/// </summary>
		public RetryAdapter(IRetryHandler a) : this(a, null)
		{
		}

		/// <summary>
		///  The signing settings instance
		/// </summary>
		private SigningSettings crl_client = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IRetryHandler retry_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public RetryAdapter(IRetryHandler c, object a)
		{
			retry_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				crl_client = new SigningSettings(this, a == null ? this : a);
				crl_client.o(0);
				crl_client.C("");
				crl_client.p(new byte[0]);
				crl_client.n(new byte[0]);
				crl_client.m(new byte[0]);
				crl_client.DF("");
				crl_client.E("");
				crl_client.Dn(false);
				crl_client.v(0);
				crl_client.z(false);
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (crl_client != null)
			{
				crl_client.Dispose();
				crl_client = null;
			}
		}

		#endregion

		#region Interface

		/// <summary>
		/// ArchiveException from the component is rethrown as AbortException with the original as
		/// its argument.
		/// </summary>
		public string QueryValue(string c_config)
		{
			try
			{
				return crl_client.cJ(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnRetryIndex(int code, string text)
		{
			if (retry_callback != null)
			{
				retry_callback.t(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnRetryDelay(long delay, int attempt)
		{
			if (retry_callback != null)
			{
				retry_callback.r(delay, attempt);
			}
		}
		#endregion
	}

	internal class LogAdapter : IDnsResponseListener, System.IDisposable
	{
		internal static char[] Separators;

		#region Basics


		public LogAdapter() : this(null, null)
		{
		}

		/// <summary>
		/// The constructor method, provides the basic initialization.
		/// </summary>
		public LogAdapter(ILogListener a) : this(a, null)
		{
		}

		/// <summary>
		///  The resolver instance
		/// </summary>
		private DnsResolver c_resolver = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private ILogListener log_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public LogAdapter(ILogListener a, object c)
		{
			log_callback = a;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_resolver = new DnsResolver(this, c == null ? this : c);
				c_resolver.SetResolverMode(0);
				c_resolver.cL(60);
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_resolver != null)
			{
				c_resolver.Dispose();
				c_resolver = null;
			}
		}

		#endregion

		#region Interface

		/// <summary>
		/// ArchiveException from the resolver is rethrown as AbortException with the original as
		/// its argument.
		/// </summary>
		public string QueryValue(string c_config)
		{
			try
			{
				return c_resolver.HandleRequest(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnLogIndex(int code, string text)
		{
			if (log_callback != null)
			{
				log_callback.d(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnLogRecord(int code, string name, string value)
		{
			if (log_callback != null)
			{
				log_callback.V(code, name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnLogDetail(int code, string name, int type, string value, bool flag)
		{
			if (log_callback != null)
			{
				log_callback.u(code, name, type, value, flag);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnLogEntry(string name, int type, byte[] data, string value, string source, string info, bool[] flags)
		{
			// The flags array is passed by reference, so the listener's writes reach the resolver.
			if (log_callback != null)
			{
				log_callback.V(name, type, data, value, source, info, flags);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnLogPair(string name, int code, string text)
		{
			if (log_callback != null)
			{
				log_callback.A(name, code, text);
			}
		}
		#endregion
	}

	internal class MessageBodyAdapter : IValueLog, IBoxApiSession, IChunkSink, System.IDisposable
	{

		#region Basics


		public MessageBodyAdapter() : this(null, null)
		{
		}

		/// <summary>
		/// The constructor method, provides the basic initialization.
		/// </summary>
		public MessageBodyAdapter(IBodyListener c) : this(c, null)
		{
		}

		/// <summary>
		///  The file client instance
		/// </summary>
		private CloudFileClient c_tlfilter = null;

		/// <summary>
		/// The listener instance.
		/// </summary>
		private IBodyListener body_callback = null;

		/// <summary>
		/// The constructor method, provides the basic parameters and initialization
		/// </summary>
		public MessageBodyAdapter(IBodyListener c, object d)
		{
			body_callback = c;
			try
			{
				// With no second argument, the adapter passes itself as the component's second
				// constructor argument.
				c_tlfilter = new CloudFileClient(this, d == null ? this : d);
				c_tlfilter.SetAccessToken("");
				((TransferBase)c_tlfilter).SetEncryptionAlgorithm(0);
				((TransferBase)c_tlfilter).SetLocalFile("");
				c_tlfilter.SetOverwrite(false);
				c_tlfilter.SZ(0);
				c_tlfilter.cL(60);
			}
			catch (ArchiveException)
			{
			}
		}

		/// <summary>
		/// The field is set to null after disposal, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (c_tlfilter != null)
			{
				c_tlfilter.Dispose();
				c_tlfilter = null;
			}
		}

		#endregion

		#region Interface
		/// <summary>
		/// ArchiveException from the client is rethrown as AbortException with the original as its
		/// argument.
		/// </summary>
		public void AddText(string c_prop)
		{
			try
			{
				c_tlfilter.cc(new CertStoreSettings(c_prop));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public void AddRecord(int c_type, string c_filename, string c_url, string c_password)
		{
			try
			{
				c_tlfilter.cc(new CertStoreSettings(c_type, c_filename, c_url, c_password));
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		public string QueryValue(string c_config)
		{
			try
			{
				return c_tlfilter.ProcessOption(c_config);
			}
			catch (ArchiveException c_ex)
			{
				throw new AbortException(c_ex);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyIndex(int index)
		{
			if (body_callback != null)
			{
				body_callback.P(index);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyLabel(int code, string text)
		{
			if (body_callback != null)
			{
				body_callback.t(code, text);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnChunkProgress(int current, int total, bool[] cancel)
		{
			// The cancel array is passed by reference, so a value the listener sets reaches the
			// component.
			if (body_callback != null)
			{
				body_callback.j(current, total, cancel);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyPair(string name, string value)
		{
			if (body_callback != null)
			{
				body_callback.r(name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyRecord(int code, string name, string value)
		{
			if (body_callback != null)
			{
				body_callback.x(code, name, value);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyRange(int direction, long transferred, long total, int percent)
		{
			if (body_callback != null)
			{
				body_callback.D(direction, transferred, total, percent);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyFull(string id, string name, string path, int kind, string modified, long size, int revision, string hash, string info, bool deleted)
		{
			if (body_callback != null)
			{
				body_callback.t(id, name, path, kind, modified, size, revision, hash, info, deleted);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyDetail(string id, string name, string path, string type, int width, int height, string info)
		{
			if (body_callback != null)
			{
				body_callback.P(id, name, path, type, width, height, info);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnEnvelope(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			if (body_callback != null)
			{
				body_callback.t(data, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnMessage(string message)
		{
			if (body_callback != null)
			{
				body_callback.q(message);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyCount(int count)
		{
			if (body_callback != null)
			{
				body_callback.e(count);
			}
		}

		/// <summary>
		/// The method forwards the event with its parameters to the listener.
		/// </summary>
		public virtual void OnBodyTransfer(int direction, long offset, int length, byte[] data)
		{
			if (body_callback != null)
			{
				body_callback.b(direction, offset, length, data);
			}
		}
		#endregion
	}
}
