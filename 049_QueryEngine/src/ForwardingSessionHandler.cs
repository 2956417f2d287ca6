/*
 * A session connector that creates new settings, state and options objects on each request and
 * returns three link collections created in the constructor. Each Forward method passes its
 * arguments on to the owner, but only when the owner is a ListenerSink; otherwise the call does
 * nothing. Credential lookup handles the GoogleProjectId and OAuthAuthorization options itself and
 * leaves every other option to the base class.
 */
namespace QueryEngine {
internal sealed class ForwardingSessionHandler : ConnectorBase<SessionSettings, SessionState, SessionOptions>
{
public ForwardingSessionHandler(object owner, object context)
		: base(owner, context, 0)
	{
		PrimaryStore = new LinkCollection();
		SecondaryStore = new LinkCollection();
		TertiaryStore = new LinkCollection();
		sink = null;
		// Any owner that is not a ListenerSink leaves sink null, which turns each Forward method
		// into a no-op.
		if (owner is ListenerSink)
			sink = (ListenerSink)owner;
		initialized = true;
	}

	protected internal override SessionSettings CreateSettings()
	{
		SessionSettings result = new SessionSettings();
		return result;
	}

	protected internal override SessionState CreateState()
	{
		SessionState result = new SessionState();
		return result;
	}

	protected internal override SessionOptions CreateOptions()
	{
		SessionOptions result = new SessionOptions();
		return result;
	}

	protected internal override LinkCollection GetPrimaryStore()
	{
		LinkCollection result = PrimaryStore;
		return result;
	}

	protected internal override LinkCollection GetSecondaryStore()
	{
		LinkCollection result = SecondaryStore;
		return result;
	}

	protected internal override LinkCollection GetTertiaryStore()
	{
		LinkCollection result = TertiaryStore;
		return result;
	}

	protected internal override string ResolveCredential(OptionQuery option)
	{
		string result;
		// For both handled names, option.g() picks the branch. When it is true the value comes
		// from W() or C(). Otherwise option.k() is passed to q or k and an empty string is
		// returned.
		if (option.u("GoogleProjectId"))
		{
			if (option.g())
				result = W();
			else
			{
				q(option.k());
				result = "";
			}
		}
		else if (option.u("OAuthAuthorization"))
		{
			if (option.g())
				result = C();
			else
			{
				k(option.k());
				result = "";
			}
		}
		else
			result = base.ResolveCredential(option);
		return result;
	}

	public override void ForwardMessage(string first, string second, string third, string fourth)
	{
		if (sink != null)
			sink.N(first, second, third, fourth);
	}

	public override void ForwardFlags(int first, int second, bool[] flags)
	{
		if (sink != null)
			sink.Ac(first, second, flags);
	}

	public override void ForwardPair(string name, string value)
	{
		if (sink != null)
			sink.Tb(name, value);
	}

	public override void ForwardRecord(string first, string second, string third, long size, string fifth, string sixth, string seventh, string eighth, string ninth, bool firstFlag, bool secondFlag)
	{
		if (sink != null)
			sink.T(first, second, third, size, fifth, sixth, seventh, eighth, ninth, firstFlag, secondFlag);
	}

	public override void ForwardSummary(int code, string first, string second, long size, string third, string fourth, string fifth)
	{
		if (sink != null)
			sink.y(code, first, second, size, third, fourth, fifth);
	}

	public override void ForwardNotice(string name, string value)
	{
		if (sink != null)
			sink.Tw(name, value);
	}
}
}
