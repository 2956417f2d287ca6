/*
 * Runs the client side of a SASL PLAIN exchange. The first Dj call in state 1 turns the challenge
 * into a response and moves the state to 5, and vX hands that response out. A second Dj call
 * empties the response, and only then does vN report completion. Wrapping and unwrapping always
 * throw because the mechanism has no security layer.
 */
using System;
using System.Text;

namespace pelnefen
{
	internal class Qrd : QrQ
	{
		private string userName;

		private string password;

		private QrA state;

		private byte[] response;

		public virtual string vg()
		{
			string result = "PLAIN";
			return result;
		}

		public virtual void Dj(byte[] challenge)
		{
			switch (state.Q())
			{
			// Only state 1 builds a response; any state other than 1 or 5 leaves it unchanged.
			case 1:
				response = BuildResponse(challenge);
				state = QrA.F(5);
				break;
			case 5:
				response = new byte[0];
				break;
			}
		}

		public virtual bool vN()
		{
			bool result;
			// Both tests are needed: just after the credentials are built the state is already 5,
			// but the response is not yet empty.
			if (state.Q() == 5 && response.Length == 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public virtual byte[] vX()
		{
			byte[] result = response;
			return result;
		}

		public virtual void Ds(bool value)
		{
		}

		public byte[] yq(byte[] data, int offset, int length)
		{
			throw new dc("SASL", "PLAIN supports neither integrity nor privacy");
		}

		public byte[] yf(byte[] data, int offset, int length)
		{
			throw new dc("SASL", "PLAIN supports neither integrity nor privacy");
		}

		private byte[] BuildResponse(byte[] challenge)
		{
			Ady<byte> bytesList = new Ady<byte>();
			try
			{
				// An empty challenge yields NUL, user name, NUL, password in UTF-8, which leaves
				// the leading identity field empty; a non-empty challenge is copied through
				// unchanged.
				if (challenge.Length == 0)
				{
					bytesList.Add(0);
					byte[] bytes = Encoding.UTF8.GetBytes(userName);
					byte[] array = bytes;
					foreach (byte b in array)
					{
						bytesList.Add(b);
					}
					bytesList.Add(0);
					bytes = Encoding.UTF8.GetBytes(password);
					array = bytes;
					foreach (byte b2 in array)
					{
						bytesList.Add(b2);
					}
				}
				else
				{
					byte[] array = challenge;
					foreach (byte b in array)
					{
						bytesList.Add(b);
					}
				}
			}
			catch (Exception e)
			{
				throw new FuP(e);
			}
			// The list is copied into an array of exactly its size, and the enumerator is disposed
			// even if copying fails.
			int index = 0;
			byte[] array2 = new byte[bytesList.Ni()];
			FrG<byte> enumerator = bytesList.V();
			try
			{
				while (enumerator.MoveNext())
				{
					array2[index++] = enumerator.Current;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			byte[] result = array2;
			return result;
		}
	}
}
