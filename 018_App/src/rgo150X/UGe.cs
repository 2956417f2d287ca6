/*
 * Reads a color palette response and flattens it into numbered output entries. Yr passes the
 * base.U result and UUz.C to K, loads the returned text into a new fD held in the G field, and
 * walks the entries under "/json". The "calendar" and "event" entries are expanded child by child
 * into calendarcol…# and eventcol…# keys. Any other entry is written under its own name. YG
 * returns the matching descriptor, whose output names are the keys Yr passes to c.lG.
 */
using System;
using rsb.bsp.common;
using rsb.hrac.common;
using rsb.tun.common;
using rsb.ves.common;

namespace rgo150X
{
	internal class UGe : UUz, QU
    {
		/// <summary>
		/// Runs the request and writes results to c. G gets a new fD on each call, so nothing
		/// parsed by an earlier call carries over.
		/// </summary>
		public void Yr(oti c)
		{
			((opQ)this).R = c;
			string authToken;
			string path;
			string Output;
            int i;
            string Value2;
            int info_Count;
            string Name;
			string Value;
            int j;
            int k;
            bool condition = oaa.Q();
			if (condition)
			{
				oaa.XJ(c, null);
			}
			authToken = base.U(c, UUz.v);
			path = UUz.C;
			// Output is given a value before the try so that it is definitely assigned after the
			// catch. There this.B(ex) can return normally and control falls through to the parsing
			// below.
			Output = "";
			try
			{
				Output = this.K(UUp.H, null, authToken, path);
			}
			catch (ota ex)
			{
				condition = oaa.EP(Output);
                if (condition)
                {
                    this.B(ex);
                }
                else
                {
                    throw new oai(Output);
                }
			}
            this.G = new fD();
            this.G.R(true);
            this.G.U("CacheContent=true");
            this.G.U("ReturnRawString=false");
            this.G.T(Output);
            this.G.I("/json");
            // The entry count is taken once, before the loop, so the G.I calls inside do not
            // change this bound. The inner loops instead call G.U() on each pass.
            info_Count = this.G.U();
            for (i = 0; i < info_Count; i++)
            {
                Name = this.G.A(i);
                Value = this.G.W(i);
                // Only "calendar" and "event" are expanded. The comparison is case-sensitive, so a
                // name such as "Calendar" falls through to the plain c.lG(Name, Value) branch.
                condition = Name.Equals("calendar");
                if (condition)
                {
                    this.G.I("/json/calendar");
                    for (j = 0; j < this.G.U(); j++)
                    {
                        Value2 = this.G.A(j);
                        // Each child's A value is written as a calendarcolid# entry before that
                        // child's own fields, so the id comes ahead of its background and
                        // foreground entries.
                        c.lG("calendarcolid#", Value2);
                        // Child paths use 1-based brackets: j = 0 builds "/json/calendar/[1]" and
                        // j = 1 builds "/json/calendar/[2]".
                        this.G.I(string.Concat(new object[]
                        {
                            "/json/calendar/[",
                            j + 1,
                            "]"
                        }));
                        for (k = 0; k < this.G.U(); k++)
                        {
                            Value = this.G.A(k);
                            Value2 = this.G.W(k);
                            // Keys are built as "calendarcol" + A(k) + "#". When A(k) is
                            // "background", the key is calendarcolbackground#, one of the outputs
                            // YG declares. Value and Value2 are reused here, and the outer Value
                            // is not used on this branch.
                            c.lG("calendarcol" + Value + "#", Value2);
                        }
                        // This ".." pairs with the bracketed path above. The ".." after the loop
                        // pairs with "/json/calendar", keeping the descending and closing calls
                        // equal in number.
                        this.G.I("..");
                    }
                        
                    this.G.I("..");
                }
                else
                {
                    // The event branch repeats the calendar branch with "/json/event" paths and
                    // the eventcol prefix, so a change to one usually belongs in both.
                    condition = Name.Equals("event");
                    if (condition)
                    {
                        this.G.I("/json/event");
                        for (j = 0; j < this.G.U(); j++)
                        {
                            Value2 = this.G.A(j);
                            c.lG("eventcolid#", Value2);
                            this.G.I(string.Concat(new object[]
                            {
                                "/json/event/[",
                                j + 1,
                                "]"
                            }));
                            for (k = 0; k < this.G.U(); k++)
                            {
                                Value = this.G.A(k);
                                Value2 = this.G.W(k);
                                c.lG("eventcol" + Value + "#", Value2);
                            }
                            this.G.I("..");
                        }

                        this.G.I("..");
                    }
                    else
                    {
                        // Any other top-level entry, such as kind or updated in YG, is written
                        // under its own name with its W value.
                        c.lG(Name, Value);
                    }
                }
            }
			// c.lV runs after every entry is written. It is not reached when the request leads to
			// a throw.
			c.lV("Get the color definitions", null);
		}
		/// <summary>
		/// Builds the descriptor from the opening rsb:info tag, seven shared UUp entries, one
		/// output line per key Yr writes, and the closing tag.
		/// </summary>
		public string YG()
		{
			oyD info = new oyD();
			info.fS("<rsb:info desc='Get the color definitions for calendars and events.'>");
			info.fS(UUp.W);
			info.fS(UUp.x);
			info.fS(UUp.czm);
			info.fS(UUp.l);
			info.fS(UUp.F);
			info.fS(UUp.Y);
			info.fS(UUp.j);
			info.fS("<output name=kind                      desc='Type of the resource (\"calendar#colors\").'/>");
			info.fS("<output name=updated                   desc='Last modification time of the color palette (as a RFC 3339 timestamp).'/>");
			info.fS("<output name=calendarcolid#            desc='A calendar color definition.'/>");
			info.fS("<output name=calendarcolbackground#    desc='The background color associated with this color definition.'/>");
			info.fS("<output name=calendarcolforeground#    desc='The foreground color that can be used to write on top of a background with \"background\" color.'/>");
			info.fS("<output name=eventcolid#               desc='An event color definition.'/>");
			info.fS("<output name=eventcolbackground#       desc='The background color associated with this color definition.'/>");
			info.fS("<output name=eventcolforeground#       desc='The foreground color that can be used to write on top of a background with \"background\" color.'/>");
			info.fS("</rsb:info>");
			return info.ToString();
		}
	}
}
