/*
 * Pairs a non-null BitReader with the SessionContext it belongs to, both fixed at construction,
 * and adds small static helpers for Windows role checks, string suffix tests and service start
 * type setup.
 */
using System;
using System.Security.Principal;
using System.ServiceProcess;

namespace Codec
{
	internal sealed class RoleGuard : ActionBase
	{
		private SessionContext context;
		private BlockDecryptor.ChainState state;

		public RoleGuard(BitReader secret, SessionContext context)
		{
			state = new BlockDecryptor.ChainState();
			bool valid;
			state.Value = null as BitReader;
			this.context = null;
			// Both arguments are checked before either field is assigned, so a null in either
			// throws NullReferenceException.
			valid = !(secret == null);
			if (!valid)
			{
				throw new NullReferenceException(ErrorFormatter.Decode(9, 1143080884, null, 0));
			}
			valid = !(context == null);
			if (!valid)
			{
				throw new NullReferenceException(StringResolver.Decode(1, typeof(ByteSource), 2007794800, null));
			}
			state.Value = secret;
			this.context = context;
		}

		public BitReader GetScope()
		{
			return state.Value as BitReader;
		}

		public SessionContext GetSession()
		{
			return context;
		}

		static RoleGuard()
		{
			PacketCodec.Initialize();
		}

		internal static bool CheckRole<T0>(T0 principal, WindowsBuiltInRole role, char key1, char key2) where T0 : WindowsPrincipal
		{
			return principal.IsInRole(role);
		}

		internal static bool EndsWithText<T0, T1>(T0 text, T1 value, short key1, char key2) where T0 : class where T1 : class
		{
			// Casts both arguments to string, so other types throw InvalidCastException; EndsWith
			// without a comparison argument is culture-sensitive.
			return ((string)(object)text).EndsWith((string)(object)value);
		}

		internal static void ConfigureStartType<T0>(T0 installer, ServiceStartMode startMode, int key1, short key2) where T0 : ServiceInstaller
		{
			installer.StartType = startMode;
		}
	}
}
