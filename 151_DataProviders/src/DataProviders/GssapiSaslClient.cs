/*
 * Runs a GSSAPI SASL exchange as a small state machine. Its state lives in two byte holders: step,
 * which is 1, 2 or 5, and authPhase, which is 1, 2 or 3. Callers alternate GetOutgoingToken and
 * EvaluateChallenge, and IsComplete becomes true only once step is 5 and authPhase is 3. The
 * server's first response builds the wrapper. After that, WrapMessage and UnwrapMessage pass data
 * through the wrapper. Before that, they return the input array unchanged.
 */
using System;
using System.Security;

namespace DataProviders
{
	internal class GssapiSaslClient : ISaslClient
	{
		private GssContext gssContext;

		private int verbosity;

		private IErrorHandler errorHandler;

		private byte[] outgoingToken;

		private byte[] sessionKey;

		private SaslStep step;

		private SaslAuthPhase authPhase;

		private bool negotiated;

		private GssWrapper wrapper;

		private string qop;

		private byte[] channelBindings = new byte[0];

		private bool useDirectWrap = false;

		public GssapiSaslClient(ConnectionProperties properties)
		{
			errorHandler = properties.Ly();
			gssContext = new GssContext(properties);
			qop = KeywordValidator.QF(properties.LL("saslQop"), "auth");
			step = SaslStep.Create(1);
			authPhase = SaslAuthPhase.Create(1);
			// Until the first challenge is evaluated, the outgoing token is the UTF-8 bytes of the
			// mechanism name.
			outgoingToken = System.Text.Encoding.UTF8.GetBytes(GetMechanismName());
			negotiated = false;
			try
			{
				// A NotSupportedException2 while reading Verbosity keeps the default level 2,
				// which leaves the level-3 trace messages switched off.
				verbosity = KeywordValidator.QR(properties.LL("Verbosity"), 2);
			}
			catch (NotSupportedException2)
			{
				verbosity = 2;
			}
			if (verbosity >= 3)
			{
				Log(new SqlStringBuilder().SL("QOP: ").SL(qop).SL(", Payload: ")
					.SL(KeywordValidator.uk(outgoingToken))
					.ToString(), 3);
			}
		}

		public virtual void EvaluateChallenge(byte[] challenge)
		{
			byte state = step.GetState();
			switch (state)
			{
			case 1:
				// When not negotiated, step moves to 2 and the method re-enters, so the same
				// challenge is handled at once by the step-2 branch instead of producing an
				// initial token.
				if (!negotiated)
				{
					step.SetState(2);
					EvaluateChallenge(challenge);
					break;
				}
				outgoingToken = CreateInitialToken();
				step.SetState(2);
				if (verbosity >= 3)
				{
					Log(new SqlStringBuilder().SL("Evaluate SASL Start Token: ").SL(KeywordValidator.uk(outgoingToken))
						.ToString(), 3);
				}
				break;
			case 2:
				// This is the second pass at step 2: a wrapper already exists, so the server's
				// challenge is passed through it to form the reply, and step jumps to 5.
				if (authPhase.GetState() == 2)
				{
					if (useDirectWrap)
					{
						outgoingToken = GssContextFactory.P(challenge, sessionKey, channelBindings, gssContext, gssContext.N().C());
					}
					else if (wrapper != null)
					{
						outgoingToken = wrapper.h(challenge, 0, challenge.Length);
					}
					else
					{
						Log("Initialize GSSContext failed.", 2);
					}
					step.SetState(5);
					break;
				}
				if (verbosity >= 3)
				{
					Log(new SqlStringBuilder().SL("Evaluate SASL AP Response: ").SL(KeywordValidator.uk(challenge))
						.ToString(), 3);
				}
				// This is the first pass at step 2: the challenge builds the wrapper and the reply
				// is empty. Setting authPhase to 2 routes the next challenge to the branch above.
				wrapper = GssContextFactory.K(challenge, gssContext, qop, verbosity, errorHandler);
				outgoingToken = new byte[0];
				step.SetState(2);
				authPhase.SetState(2);
				break;
			case 5:
				// This is the final round: authPhase 3, with step already at 5, makes IsComplete
				// return true.
				authPhase.SetState(3);
				outgoingToken = new byte[0];
				break;
			}
		}

		public virtual string GetMechanismName()
		{
			return "GSSAPI";
		}

		public virtual bool IsComplete()
		{
			if (step.GetState() == 5 && authPhase.GetState() == 3)
			{
				return true;
			}
			return false;
		}

		public virtual byte[] GetOutgoingToken()
		{
			// Without negotiation, the initial token is built here lazily, and it is rebuilt on
			// every call while step stays at 1.
			if (!negotiated && step.GetState() == 1)
			{
				outgoingToken = CreateInitialToken();
			}
			return outgoingToken;
		}

		public virtual void SetNegotiated(bool value)
		{
			negotiated = value;
		}

		public byte[] UnwrapMessage(byte[] data, int offset, int length)
		{
			if (wrapper != null)
			{
				return wrapper.D(data, offset, length);
			}
			return data;
		}

		public byte[] WrapMessage(byte[] data, int offset, int length)
		{
			if (wrapper != null)
			{
				return wrapper.e(data, offset, length);
			}
			return data;
		}

		private byte[] CreateInitialToken()
		{
			try
			{
				// Any failure while building the token is rethrown wrapped in ExceptionFormatter.
				gssContext.Jb(BuildChecksumOption());
				return gssContext.e();
			}
			catch (Exception e)
			{
				throw new ExceptionFormatter(e);
			}
		}

		private static string BuildChecksumOption()
		{
			SqlStringBuilder builder = new SqlStringBuilder();
			// The 24-byte block stays zero apart from the values 16 and 50, placed through
			// BigEndianWriter.Y at offsets 0 and 20 with length 4 each. Its encoded text is then
			// appended after "GSSChecksum=".
			byte[] checksum = new byte[24];
			BigEndianWriter.Y(16L, checksum, 0, 4);
			BigEndianWriter.Y(50L, checksum, 20, 4);
			builder.SL("GSSChecksum").SL("=").SL(System.Text.Encoding.UTF8.GetString((byte[])Base64Util.T(checksum, false)));
			return builder.ToString();
		}

		private void Log(string message, int level)
		{
			// Messages are dropped when no error handler was supplied.
			if (errorHandler != null)
			{
				errorHandler.ReportError(level, LogLevel.Q, message, new object[0]);
			}
		}
	}
}
