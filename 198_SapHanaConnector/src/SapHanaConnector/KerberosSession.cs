/*
 * Runs a Kerberos login over a HANA connection in a fixed order. It follows redirects to the final
 * connection, announces the GSS mechanism in an authentication request, then performs a two-step
 * GSS handshake. One GssAuthenticator is registered under its name "GSS" in the mechanisms map and
 * shared across every step, so tokens parsed from one reply feed the next request.
 */
using System;

namespace SapHanaConnector;

internal sealed class KerberosSession : RedirectorBase
{
	private HanaConnection2 connection;

	private ConnectionInfo properties;

	private SecurityCredentials credentials;

	private readonly LookupMap<string, AuthMethod> mechanisms = new LookupMap<string, AuthMethod>();

	public KerberosSession(HanaConnection2 connection, ConnectionInfo properties, ConnectionSettings settings)
		: base(settings)
	{
		this.connection = connection;
		this.properties = properties;
	}

	internal override void Start()
	{
		connection = FollowRedirects(connection);
		RequestMechanisms();
		PerformGssHandshake();
	}

	public override HanaConnection2 GetConnection()
	{
		HanaConnection2 result = connection;
		return result;
	}

	private void RequestMechanisms()
	{
		// Set before the credentials are built from the properties, so the credentials see this
		// flag.
		properties.SetProperty("KerberosUseTCP", "true");
		credentials = new SecurityCredentials(properties);
		credentials.SetKerberosMode(true);
		AuthMethod method = new GssAuthenticator(credentials);
		mechanisms.Put(method.GetName(), method);
		PacketBuffer buffer = connection.RentBuffer();
		IValueStream reply;
		try
		{
			MessageBuilder message = MessageBuilder.Create(connection, buffer);
			SegmentBuilder segment = message.AddSegment(65);
			segment.AddAuthentication(connectionOptions.User, connectionOptions.Password, mechanisms);
			segment.Finish();
			message.Finish();
			reply = connection.GetChannel().SendAndReceive(buffer.GetBuffer(), 0, buffer.GetLength());
		}
		finally
		{
			if (buffer != null)
			{
				((IDisposable)buffer).Dispose();
			}
		}
		// Parts are read until ReadPart returns false, with the mechanisms map attached through
		// SetCredentials.
		PartReader reader = new PartReader((ValueReader)(object)reply);
		reader.SetCredentials(mechanisms);
		bool more;
		do
		{
			more = reader.ReadPart();
		}
		while (more);
	}

	/// <summary>
	/// The first round trip uses segment kind 65 with login mode 3, and its reply is read with the
	/// authenticator attached. The same buffer is then reset and reused for a kind 66 request with
	/// mode 5 and client info built from the properties.
	/// </summary>
	private void PerformGssHandshake()
	{
		PacketBuffer buffer = connection.RentBuffer();
		try
		{
			MessageBuilder message = MessageBuilder.Create(connection, buffer);
			SegmentBuilder segment = message.AddSegment(65);
			segment.AddLogin(GssAuthenticator.GetKerberosOid().Value, connectionOptions.User, 3, mechanisms.Get("GSS"));
			GssAuthenticator gss = (GssAuthenticator)mechanisms.Get("GSS");
			segment.Finish();
			message.Finish();
			IValueStream reply = connection.GetChannel().SendAndReceive(buffer.GetBuffer(), 0, buffer.GetLength());
			connection.ReturnBuffer(buffer);
			PartReader reader = new PartReader((ValueReader)(object)reply);
			reader.SetAuthInfo(gss);
			bool more;
			do
			{
				more = reader.ReadPart();
			}
			while (more);
			reader.SkipRemaining();
			buffer.Reset();
			MessageBuilder connectMessage = MessageBuilder.Create(connection, buffer);
			SegmentBuilder connectSegment = connectMessage.AddSegment(66);
			connectSegment.AddLogin(GssAuthenticator.GetKerberosOid().Value, connectionOptions.User, 5, gss);
			connectSegment.AddClientInfo(ConnectionSettings.FromProperties(properties));
			connectSegment.Finish();
			connectMessage.Finish();
			IValueStream connectReply = connection.GetChannel().SendAndReceive(buffer.GetBuffer(), 0, buffer.GetLength());
			PartReader connectReader = new PartReader((ValueReader)(object)connectReply);
			connectReader.SetAuthInfo(gss);
			do
			{
				more = connectReader.ReadPart();
			}
			while (more);
			// The reader's key is passed to the connection only when the connect reply left the
			// authenticator authenticated.
			if (gss.IsAuthenticated())
			{
				connection.SetLastUsedTicks(connectReader.GetKey().Value);
			}
			connectReader.SkipRemaining();
		}
		finally
		{
			if (buffer != null)
			{
				((IDisposable)buffer).Dispose();
			}
		}
	}
}
