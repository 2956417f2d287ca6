/*
 * Reads a reply through one reusable 4096-byte buffer, passing each chunk to a parser, and turns
 * error fields in a reply into exceptions. In a, reader.AS is called until it returns -1, parser
 * failures are wrapped in hT, and an exception is thrown afterwards when reader.o() is false. G
 * parses the reply into a result of code, $err and errmsg. It checks the first row, then passes
 * the position taken before parsing back to reader.o.
 */
using System;
using System.Data.Common;

namespace dgp200P
{
	internal abstract class uSK
	{
		private readonly uNQ command;
		private readonly byte[] buffer = new byte[4096];
		protected internal uSK(uNQ command)
		{
			this.command = command;
		}
		protected internal void a(uhr reader, uSz parser, urE request)
		{
			while (true)
			{
				// A count of 0 feeds nothing but keeps looping; only -1 ends the loop.
				int num = reader.AS(this.buffer);
				if (num > 0)
				{
					try
					{
						parser.hw(this.buffer, 0, num);
					}
					catch (System.Exception ex)
					{
						throw new hT("feedData2Parser", NJ.xM(ex));
					}
				}
				if (-1 == num)
				{
					break;
				}
			}
			bool flag = reader.o();
			if (!flag)
			{
				throw uNS.u(null, "Unable to read the documents of reply message response to {0}.", new object[]
				{
					request.M().e()
				});
			}
		}
		protected internal void G(uhr reader, urE request)
		{
			uhu results = new uhE();
			urI[] fields = urI.G("code, $err, errmsg", "code, $err, errmsg");
			uIT parser = new uIT(this.command, results, fields);
			int position = reader.j();
			this.a(reader, parser, request);
			// An empty result skips the checks. $err is tested before errmsg, so only the first
			// one that fails NJ.ih is reported, each with the code in the same format.
			bool flag = results.Eh() == 0;
			if (!flag)
			{
				object[] row = results.AY(0);
				object code = row[0];
				string error = (string)row[1];
				string message = (string)row[2];
				flag = NJ.ih(error);
				if (!flag)
				{
					throw uNS.u("ReplyResultSet", "Error code: [{0}] - \"{1}\".", new object[]
					{
						code,
						error
					});
				}
				flag = NJ.ih(message);
				if (!flag)
				{
					throw uNS.u("ReplyResultSet", "Error code: [{0}] - \"{1}\".", new object[]
					{
						code,
						message
					});
				}
			}
			reader.o(position);
		}
	}
}
