/*
 * Pairs a Bounds value with its SessionContext, rejecting nulls and the Bounds.Empty value, and
 * hands both back through getters.
 */
using System;

namespace Codec
{
	internal sealed class SessionWrapper : ActionBase
	{
		public SessionWrapper(Bounds point, SessionContext context)
		{
			this.point = null;
			this.context = null;
			bool valid = !(point == null);
			if (!valid)
			{
				throw new NullReferenceException(NodeWriter.DecryptString(typeof(StringResolver.ServiceKey), 4, 2032565182, '\u00E6'));
			}
			valid = !(context == null);
			if (!valid)
			{
				throw new NullReferenceException(StringResolver.Decode(0, typeof(CertificateHelper), 2007794801, null));
			}
			// An ArgumentException follows when this comparison against Bounds.Empty returns true.
			valid = !MelmeTro.core.j2cs.DotNetOutputStream.Ⴍ<object, object>(point, Bounds.Empty, '\u019D', 400);
			if (!valid)
			{
				throw new ArgumentException(AssemblyLoader.DecodeString(127051472, 8, null));
			}
			this.point = point;
			this.context = context;
		}

		/// <summary>
		/// Both fields are set only by the constructor, so the getters never see null.
		/// </summary>
		private Bounds point;
		private SessionContext context;

		public Bounds GetStorage()
		{
			return point;
		}

		public SessionContext GetSession()
		{
			return context;
		}

		static SessionWrapper()
		{
			PacketCodec.Initialize();
		}

		internal static int FindSubstringIndex<T0, T1>(T1 text, T0 value, int startIndex, short key1, short key2) where T0 : class where T1 : class
		{
			// startIndex must lie within the text, or IndexOf throws ArgumentOutOfRangeException;
			// the search is culture-sensitive.
			return ((string)(object)text).IndexOf((string)(object)value, startIndex);
		}
	}
}
