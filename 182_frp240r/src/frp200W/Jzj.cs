/*
 * Handler-chain policies for two command kinds: JoI and Joy each offer a single handler (JJJ, JJc)
 * and then end. JoZ starts with JJl and, only for a JcS command, adds one JJc follow-up.
 */
namespace frp200W
{
	internal sealed class JoI : JoV<Jcb>
	{
		protected internal JoI(Jcb b) : base(b)
		{
		}
		protected internal override JPZ<Jcb> UE(JPZ<Jcb> b)
		{
			JPZ<Jcb> result = (b == null) ? new JJJ() : null;
			return result;
		}
	}
	internal sealed class Joy : JoV<JcW>
	{
		protected internal Joy(JcW b) : base(b)
		{
		}
		protected internal override JPZ<JcW> UE(JPZ<JcW> b)
		{
			JPZ<JcW> result = (b == null) ? new JJc() : null;
			return result;
		}
	}
	internal sealed class JoZ : JoV<JcW>
	{
		private bool needsFollowUp;
		protected internal JoZ(JcW b) : base(b)
		{
			this.needsFollowUp = (b is JcS);
		}
		protected internal override JPZ<JcW> UE(JPZ<JcW> b)
		{
			JPZ<JcW> result;
			bool flag = b == null;
			if (flag)
			{
				result = new JJl<JcW>();
			}
			else
			{
				bool flag2 = this.needsFollowUp;
				if (flag2)
				{
					// Cleared so that the follow-up is offered only once per JoZ instance.
					this.needsFollowUp = false;
					result = new JJc();
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
	}
}
