/*
 * Implements the PLAIN SASL mechanism. The initial token is the mechanism name. The first
 * EvaluateChallenge builds the credential message and moves step to 5, and a second call empties
 * the token so that IsComplete turns true. PLAIN has no security layer, so WrapMessage and
 * UnwrapMessage always throw, and SetNegotiated does nothing.
 */
using System;
using System.Security;
using System.Text;

namespace DataProviders
{
	internal class PlainSaslClient : ISaslClient
	{
		private string userName;

		private string password;

		private SaslStep step;

		private byte[] outgoingToken;

		public PlainSaslClient(string user, string secret)
		{
			userName = user;
			password = secret;
			outgoingToken = System.Text.Encoding.UTF8.GetBytes(GetMechanismName());
			step = SaslStep.Create(1);
		}

		public virtual string GetMechanismName()
		{
			return "PLAIN";
		}

		public virtual void EvaluateChallenge(byte[] challenge)
		{
			byte state = step.GetState();
			switch (state)
			{
			case 1:
				outgoingToken = BuildResponse(challenge);
				step = SaslStep.Create(5);
				break;
			case 5:
				outgoingToken = new byte[0];
				break;
			}
		}

		public virtual bool IsComplete()
		{
			// Both checks are needed: right after the credentials are built, step is already 5 but
			// the token is not yet empty.
			if (step.GetState() == 5 && outgoingToken.Length == 0)
			{
				return true;
			}
			return false;
		}

		public virtual byte[] GetOutgoingToken()
		{
			return outgoingToken;
		}

		public virtual void SetNegotiated(bool value)
		{
		}

		public byte[] UnwrapMessage(byte[] data, int offset, int length)
		{
			throw new NotSupportedException2("SASL", "PLAIN supports neither integrity nor privacy");
		}

		public byte[] WrapMessage(byte[] data, int offset, int length)
		{
			throw new NotSupportedException2("SASL", "PLAIN supports neither integrity nor privacy");
		}

		private byte[] BuildResponse(byte[] challenge)
		{
			ItemList<byte> bytes = new ItemList<byte>();
			try
			{
				// An empty challenge yields NUL, the UTF-8 user name, NUL, then the UTF-8
				// password. For example, user "ab" and password "xy" give the 6 bytes 0,a,b,0,x,y.
				// A non-empty challenge is echoed back byte for byte, and no credentials are sent.
				if (challenge.Length == 0)
				{
					bytes.Add(0);
					byte[] userBytes = System.Text.Encoding.UTF8.GetBytes(userName);
					foreach (byte item in userBytes)
					{
						bytes.Add(item);
					}
					bytes.Add(0);
					byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
					foreach (byte item in passwordBytes)
					{
						bytes.Add(item);
					}
				}
				else
				{
					foreach (byte item in challenge)
					{
						bytes.Add(item);
					}
				}
			}
			catch (Exception e)
			{
				// Encoding failures are rethrown wrapped in ExceptionFormatter.
				throw new ExceptionFormatter(e);
			}
			int index = 0;
			// The collected bytes are copied into a fixed-size array, and the enumerator is
			// disposed even if copying fails.
			byte[] response = new byte[bytes.CountItems()];
			TextEnumerator<byte> enumerator = bytes.GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					byte current = enumerator.Current;
					response[index++] = current;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return response;
		}
	}
}
