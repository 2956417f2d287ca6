/*
 * Decodes an event response from its body. It reads the event name first, accepts only a schema
 * change and throws for any other name. It then reads the change kind and the affected object.
 * Versions below 3 carry just keyspace and table; from 3 on, a target kind comes first and decides
 * which strings follow. Each Fjy call consumes the next value from the body, so the read order
 * must match the wire order.
 */
using System;
namespace rcp220p 
{
	internal class FNd : Fhj
	{
		// The reader for the event payload.
		private FPz reader;

		// The event record.
		private FNP record;

		// The event type.
		private FNy eventType = FNy.ctp;

		// The method/operation type of this change event.
		private FNV methodType = FNV.ctf;

		public FNd(FNX header, FPz body) : base(header)
		{
			reader      = body;
			string name = Fjy.m(reader);
			eventType   = hq(name);
			
			if (eventType == FNy.cta) 
			{
				record = gB(header, body); 
			} 
			else 
			{
				throw FRV.L("EventResponse", "Unsupported event: {0}.", name);
			}
		}
		
		public static FNP gB(FNX header, FPz body) 
		{
			// Parts a target does not carry stay empty strings; argumentTypes stays null except
			// for functions and aggregates.
			string keyspace   = "";
			string table      = "";
			string type       = "";
			string target     = "";
			string function   = "";
			string aggregate  = "";
			Wjh<string> argumentTypes = null;

			string change = Fjy.m(body);
			FNV method = hI(change);
			
			// header.D() is the version byte from the frame header.
			if (header.D() < 3)
			{
				keyspace = Fjy.m(body);
				table    = Fjy.m(body);
			} 
			else 
			{
				target   = Fjy.m(body);
				keyspace = Fjy.m(body);
				if (Pg.Om("TABLE", target))
				{
					table = Fjy.m(body);
				} else if (Pg.Om("TYPE", target))
				{
                    type = Fjy.m(body);
				} else if (Pg.Om("KEYSPACE", target))
                {
                    // No Object Name for Keyspace
                } 
                else if (Pg.Om("FUNCTION", target))
                {
                    // Functions and aggregates also carry their argument type list after the name.
                    function      = Fjy.m(body);
                    argumentTypes = Fjy.s(body);
                } else if (Pg.Om("AGGREGATE", target))
				{
					aggregate     = Fjy.m(body);
                    argumentTypes = Fjy.s(body);
				} else
				{
                    // An unrecognised target throws, so no partial record is built.
                    throw FRV.L("EventResponse", "Unknown event target: {0}.", target);
				}
			}
			FNP result = new FNP(method, keyspace, table, target, type, aggregate, function, argumentTypes);
			return result;
        }

		public static FNy hq(string name) 
		{
			FNy result;

			if (TQP.N(name, "TOPOLOGY_CHANGE")) 
			{
				result = FNy.ctn;
			} 
			else if (TQP.N(name, "STATUS_CHANGE")) 
			{
				result = FNy.cto;
			} 
			else if (TQP.N(name, "SCHEMA_CHANGE")) 
			{
				result = FNy.cta;
			} 
			else 
			{
				// Unknown names fall back to ctp, which the constructor rejects.
				result = FNy.ctp;
			}

			return result;
		}

		public static FNV hI(string name) 
		{
			FNV result;

			if (TQP.N(name, "UPDATED")) 
			{
				result = FNV.cth;
			} 
			else if (TQP.N(name, "DROPPED")) 
			{
				result = FNV.cti;
			} 
			else if (TQP.N(name, "CREATED")) 
			{
				result = FNV.cte;
			} 
			else 
			{
				// An unknown change name gives ctf instead of failing.
				result = FNV.ctf;
			}

			return result;
		}
	}
}
