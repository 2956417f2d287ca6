/*
 * Gives static, generic access to an authorization rule's identity and a control's client size,
 * and registers the resource resolver in a static constructor, which runs once before the type is
 * first used.
 */
using System.Drawing;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class AccessRuleHelper : BranchNode
	{
		public AccessRuleHelper()
		{
		}

		[SecuritySafeCritical]
		static AccessRuleHelper()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static IdentityReference GetIdentity<T0>(T0 rule, short keyA, char keyB) where T0 : AuthorizationRule
		{
			return rule.IdentityReference;
		}

		[SecuritySafeCritical]
		internal static Size GetClientSize<T0>(T0 control, short keyA, short keyB) where T0 : Control
		{
			return control.ClientSize;
		}
	}
}
