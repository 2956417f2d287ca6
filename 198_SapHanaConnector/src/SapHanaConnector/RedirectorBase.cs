/*
 * Base for connection steps that may move a session to another server. FollowRedirects sends a
 * segment of kind 82 with the database name on the current connection, then either keeps that
 * connection or opens a new one. Subclasses implement Start and GetConnection around it.
 */
using System.Runtime;
using EvdeFen.NetUtilities;
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.NetWireSql240.Parser;
using EvdeFen.ODBCDrivers.Common.Settings;
using EvdeFen.ODBCDrivers.Common.Types;
using EvdeFen.ODBCm.Common.Exceptions;
using EvdeFen.ODBCm.Database.SAP;

namespace SapHanaConnector
{
	internal abstract class RedirectorBase
	{
		protected internal readonly ConnectionSettings connectionOptions;
		
		internal abstract void Start();
		
		public abstract HanaConnection2 GetConnection();
		
		protected internal RedirectorBase(ConnectionSettings settings)
		{
			connectionOptions = settings;
		}
		
		/// <summary>
		/// Returns current unchanged, with nothing sent, when SettingMatcher.yr holds for its
		/// database name.
		/// </summary>
		protected internal HanaConnection2 FollowRedirects(HanaConnection2 current)
		{
			HanaConnection2 result;
			if (SettingMatcher.yr(current.GetHostName()))
			{
				result = current;
			}
			else
			{
				PacketBuffer buffer = current.RentBuffer();
				IValueStream response;
				try
				{
					MessageBuilder message = MessageBuilder.Create(current, buffer);
					SegmentBuilder segment = message.AddSegment(82);
					segment.AddQuery(current.GetHostName());
					segment.Finish();
					message.Finish();
					response = (IValueStream) current.GetChannel().Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
				}
				finally
				{
					if (buffer != null)
					{
						buffer.Dispose();
					}
				}
				PartReader reader = new PartReader((ValueReader) response);
				reader.ReadAllParts();
				ClientInfoRequest redirect = (ClientInfoRequest) reader.segments.qP(0).o.qP(0);
				// If the first part of the reply's first segment reports IsSecure, the connection
				// is kept and the r value of the reply's key is stored as its last-used ticks.
				if (redirect.IsSecure())
				{
					current.SetLastUsedTicks(reader.GetKey().r);
					reader.SkipRemaining();
					result = current;
				}
				else
				{
					// Otherwise the old connection is closed and a new one opens to
					// GetClientVersion as host, GetDataStart as port and GetClientName as
					// database, with the same logger and session name. The recursion repeats the
					// check until yr holds for the database name or a reply reports IsSecure.
					current.Close();
					Logger logger = current.GetLogger();
					if (logger != null)
					{
						logger.P(2, LogCategories.T, SettingMatcher.yz("Redirect to {0}:{1}, Database: {2}.", new string[]{redirect.GetClientVersion(), redirect.GetDataStart() + "", redirect.GetClientName()}));
					}
					HanaConnection2 redirected = new HanaConnection2(redirect.GetClientVersion(), redirect.GetDataStart(), redirect.GetClientName(), connectionOptions);
					redirected.SetLogger(current.GetLogger());
					redirected.SetSessionName(current.GetSessionName());
					redirected.Connect();
					result = FollowRedirects(redirected);
				}
			}
			return result;
		}
	}
}
