/*
 * Follows any redirect, then logs in with a two-step exchange. The first request, a segment of
 * kind 65, offers two ScramAuthenticator variants with the user and password. The second, of kind
 * 66, continues with the method that holds a challenge and adds client info. Start must run before
 * GetConnection, since a redirect can replace the connection.
 */
using System;
using System.Collections;
using System.Runtime;
using EvdeFen.NetUtilities;
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.NetWireSql240.Parser;
using EvdeFen.ODBCm.Common.Exceptions;

namespace SapHanaConnector
{
	internal sealed class SessionAuthenticator : RedirectorBase
	{
		private HanaConnection2 connection;
		private readonly LookupMap<string, AuthMethod> authMethods = new LookupMap<string, AuthMethod>();
		
		public SessionAuthenticator(HanaConnection2 owner, ConnectionSettings settings) : base(settings)
		{
			connection = owner;
		}
		
		internal override void Start()
		{
			connection = FollowRedirects(connection);
			SendInitialRequest();
			SendFinalRequest();
		}
		
		public override HanaConnection2 GetConnection()
		{
			HanaConnection2 result = connection;
			return result;
		}
		
		private void SendInitialRequest()
		{
			AuthMethod first = new ScramAuthenticator();
			AuthMethod second = new ScramAuthenticator(true);
			authMethods.I(first.GetName(), first);
			authMethods.I(second.GetName(), second);
			IValueStream response;
			PacketBuffer buffer = connection.RentBuffer();
			try
			{
				MessageBuilder message = MessageBuilder.Create(connection, buffer);
				SegmentBuilder segment = message.AddSegment(65);
				segment.AddAuthentication(connectionOptions.User, connectionOptions.Password, authMethods);
				segment.Finish();
				message.Finish();
				response = (IValueStream) connection.GetChannel().Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
			}
			finally
			{
				if (buffer != null)
				{
					buffer.Dispose();
				}
			}
			PartReader reader = new PartReader((ValueReader) response);
			// The reader gets the method map before parsing, and the empty loop only drives
			// ReadPart until it returns false.
			reader.SetCredentials(authMethods);
			do
			{
			}
			while (reader.ReadPart());
			reader.SkipRemaining();
			// At least one method must hold a challenge after the reply; otherwise login stops
			// here with an exception.
			if (first.GetChallenge() == null && second.GetChallenge() == null)
			{
				throw ResourceLocalizer.CreateException(null, "The wrong server challenger has been received.", new object[]{});
			}
		}
		
		private void SendFinalRequest()
		{
			IValueStream response;
			AuthMethod selected = null;
			PacketBuffer buffer = connection.RentBuffer();
			try
			{
				MessageBuilder message = MessageBuilder.Create(connection, buffer);
				SegmentBuilder segment = message.AddSegment(66);
				// Picks the first method, in the map's enumeration order, whose challenge is set;
				// the check in SendInitialRequest ensures there is one.
				IEnumerator enumerator = authMethods.Values.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						AuthMethod method = (AuthMethod) enumerator.Current;
						if (method.GetChallenge() != null)
						{
							selected = method;
							break;
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				segment.AddAuthContinue(connectionOptions.User, connectionOptions.Password, selected);
				segment.AddClientInfo(connectionOptions);
				segment.Finish();
				message.Finish();
				response = (IValueStream) connection.GetChannel().Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
			}
			finally
			{
				if (buffer != null)
				{
					buffer.Dispose();
				}
			}
			PartReader reader = new PartReader((ValueReader) response);
			// The reader gets the chosen method before parsing, and the r value of the reply's key
			// becomes the connection's last-used ticks, as in FollowRedirects.
			reader.SetAuthInfo(selected);
			reader.ReadAllParts();
			connection.SetLastUsedTicks(reader.GetKey().r);
			reader.SkipRemaining();
		}
	}
}
