/*
 * Holds comparison options for an HTTP test. The static r builds an instance from a test file
 * path, a test name and a comma-separated option string. It also picks the line separator from the
 * file's contents. ToString writes the set flags and non-empty strings back as a comma list.
 * Several fields, such as c, M, R, H, ady and adx, are set by neither method.
 */
using System;


namespace fi240Q
{
	internal class hL
	{
		public bool Q;

		public bool j;

		public bool s;

		public bool X;

		public bool f;

		public bool h;

		public bool adu;

		public bool N;

		public bool l;

		public bool O;

		public bool D;

		public bool g;

		public bool I;

		public bool e;

		public string K;

		public string o;

		public string V;

		public string d;

		public string adv;

		public string adw;

		public bool? c = (bool?) null;

		public bool? M = (bool?) null;

		public string R;

		public string H;

		public readonly GO ady = new GO();

		public string adx;

		/// <summary>
		/// Reads the file as UTF-8 only when it exists. d defaults to "\r\n" and becomes "\n" only
		/// when the file contains LF but no CRLF. A null or empty options string turns on
		/// RequestLines and ResponseLines and returns immediately.
		/// </summary>
		public static hL r(string testFile, string testName, string options)
		{
			string content = null;
			hL result = new hL();
			bool exists = new hte(testFile).Q();
			if (exists)
			{
				content = jF.I(testFile, "utf-8");
			}
			result.d = "\r\n";
			if (exists && !content.Contains("\r\n") && content.Contains("\n"))
			{
				result.d = "\n";
			}
			result.adv = testFile;
			result.adw = testName;
			if (jF.oI(options))
			{
				result.f = true;
				result.X = true;
				return result;
			}
			string[] array = jF.Vu(options, ",");
			for (int index = 0; index < array.Length; index++)
			{
				string item = array[index];
				// Each item is tested in this order, and the first name that matches wins. An item
				// that matches nothing is ignored.
				if (jF.on(item, "StatusCode"))
				{
					result.Q = true;
				}
				else if (jF.on(item, "RequestHeaders"))
				{
					result.s = true;
				}
				else if (jF.on(item, "ResponseHeaders"))
				{
					result.j = true;
				}
				else if (jF.on(item, "RequestLines"))
				{
					result.f = true;
				}
				else if (jF.on(item, "ResponseLines"))
				{
					result.X = true;
				}
				else if (jF.on(item, "ValidateUrl"))
				{
					result.h = true;
				}
				else if (jF.on(item, "ValidateHttpMethod"))
				{
					result.adu = true;
				}
				else if (jF.on(item, "ValidateRequestHeaders"))
				{
					result.O = true;
				}
				else if (jF.on(item, "IgnoreOrder"))
				{
					result.l = true;
				}
				else if (jF.on(item, "CaseInsensitive"))
				{
					result.N = true;
				}
				else if (jF.on(item, "EncodeRequest"))
				{
					result.D = true;
				}
				else if (jF.on(item, "EncodeResponse"))
				{
					result.g = true;
				}
				else if (jF.on(item, "RessetConnection"))
				{
					result.I = true;
				}
				else if (jF.on(item, "Interrupted"))
				{
					result.e = true;
				}
				else if (jF.bb(item, "SkipURLParameters=", true))
				{
					// 18 is the length of "SkipURLParameters=", so what follows the prefix is
					// kept. Likewise 20 matches "SkipRequestElements=" and 12 matches
					// "SkipHeaders=".
					result.o = hdP.h(item, 18);
				}
				else if (jF.bb(item, "SkipRequestElements=", true))
				{
					result.V = hdP.h(item, 20);
				}
				else if (jF.bb(item, "SkipHeaders=", true))
				{
					result.K = hdP.h(item, 12);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the flags back as a comma list; the field N flag is written as "CaseInsensitive",
		/// the name parsing reads.
		/// </summary>
		public override string ToString()
		{
			hdR builder = new hdR();
			if (this.Q)
			{
				builder.GM("StatusCode");
			}
			if (this.s)
			{
				this.AppendSeparator(builder);
				builder.GM("RequestHeaders");
			}
			if (this.j)
			{
				this.AppendSeparator(builder);
				builder.GM("ResponseHeaders");
			}
			if (this.f)
			{
				this.AppendSeparator(builder);
				builder.GM("RequestLines");
			}
			if (this.X)
			{
				this.AppendSeparator(builder);
				builder.GM("ResponseLines");
			}
			if (this.h)
			{
				this.AppendSeparator(builder);
				builder.GM("ValidateUrl");
			}
			if (this.adu)
			{
				this.AppendSeparator(builder);
				builder.GM("ValidateHttpMethod");
			}
			if (this.l)
			{
				this.AppendSeparator(builder);
				builder.GM("IgnoreOrder");
			}
			if (this.O)
			{
				this.AppendSeparator(builder);
				builder.GM("ValidateRequestHeaders");
			}
			if (this.N)
			{
				this.AppendSeparator(builder);
				builder.GM("CaseInsensitive");
			}
			if (this.D)
			{
				this.AppendSeparator(builder);
				builder.GM("EncodeRequest");
			}
			if (this.g)
			{
				this.AppendSeparator(builder);
				builder.GM("EncodeResponse");
			}
			if (this.I)
			{
				this.AppendSeparator(builder);
				builder.GM("RessetConnection");
			}
			if (this.e)
			{
				this.AppendSeparator(builder);
				builder.GM("Interrupted");
			}
			// d and adv come from r's file handling and arguments, not from the option string. A
			// parsed instance therefore always ends with a LineSeparator entry that holds raw
			// newline characters.
			if (!jF.oI(this.d))
			{
				this.AppendSeparator(builder);
				builder.GM("LineSeparator=").GM(this.d);
			}
			if (!jF.oI(this.adv))
			{
				this.AppendSeparator(builder);
				builder.GM("HttpTestFile=").GM(this.adv);
			}
			if (!jF.oI(this.K))
			{
				this.AppendSeparator(builder);
				builder.GM("SkipHeaders=").GM(this.K);
			}
			if (!jF.oI(this.o))
			{
				this.AppendSeparator(builder);
				builder.GM("SkipURLParameters=").GM(this.o);
			}
			if (!jF.oI(this.V))
			{
				this.AppendSeparator(builder);
				builder.GM("SkipRequestElements=").GM(this.V);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Adds a comma only when the builder already holds text, so the first item written has no
		/// leading comma.
		/// </summary>
		private void AppendSeparator(hdR builder)
		{
			if (builder.o() > 0)
			{
				builder.GM(",");
			}
		}
	}
}
