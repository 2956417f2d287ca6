using System;

namespace owo240q
{
	/*===============================================================
	 *  This class represents SQL GET commands. It parses GET command
	 *  strings into the structured data stored in this class.
	 *  https://docs.snowflake.net/manuals/sql-reference/sql/get.html
	 *==============================================================*/
	internal class RYi : RYQ
	{
		private int parallel;             //  parallel
		private string stageUrl;          //  stage URL
		private string localUrl;          //  local URL
		private string sql;          //  SQL string

		public RYi(aT dialect)
			: base(dialect)
		{ }

		public RYi(aT dialect, string sql)
			: base(dialect)
		{

			// GET uses a default PARALLEL of 10.
			parallel = 10;
			this.sql = sql;
			RYv reader = new RYv(sql);
			string token = "";
			while (!reader.q())
			{
				token = reader.u();
				// The first token after GET is the stage and the second is the local target.
				if (JQ.IM(token, "GET"))
				{
				}
				else if (JQ.Wx(stageUrl))
				{
					stageUrl = token;
				}
				else if (JQ.Wx(this.localUrl))
				{
					this.localUrl = token;
					break;
				}
			}
			// Without a local target the statement cannot run, so it is rejected.
			if (JQ.Wx(this.localUrl))
			{
				throw new RpW("Unexpected GET statement.");
			}
			else
			{
				this.ParseProperties(new RuO(reader.J()));
			}
		}
		/*================================================================
		 * This method determines the local file URL of this GET command.
		 * It ensures that the URL includes no 'file://' prefix, which
		 * prefix is removed.
		 * ===============================================================*/
		public string P()
		{
			if (JQ.YY(this.localUrl, "file://", true))
			{
				return this.localUrl.Substring("file://".Length);
			}
			else
			{
				return this.localUrl;
			}
		}
		/*================================================================
		 * This method determines the value of the PARALLEL property.
		 * ===============================================================*/
		public int b()
		{
			int value = this.parallel;

			return value;
		}

		//	This method generates a SQL string for this object.
		public override string yH()
		{
			string command = this.sql;

			return command;
		}

		
		public override void Hp(eWY a)
		{
		}

		
		//	This method returns a clone of this object.
		public override object kt()
		{
			RYi copy = new RYi(this.cne);

			copy.stageUrl = this.stageUrl;
			copy.parallel = this.parallel;
			copy.localUrl = this.localUrl;
			copy.sql = this.sql;

			return copy;
		}

		//	This method returns the stage URL of the GET command.
		public override string yt()
		{
			string url = this.stageUrl;

			return url;
		}

		//	This method parses the optional properties of a GET command.
		private void ParseProperties(RuO tokens)
		{
			epX<string> terms = new epX<string>();
			while (tokens.Od())
			{
				terms.Add(tokens.J("= ;"));
			}
			for (int i = 0; i < terms.HF(); i += 2)
			{
				string name = terms.tC(i);
				string value = i + 1 < terms.HF() ? terms.tC(i + 1) : null;
				// Options come in name and value pairs. A lone trailing name stops parsing, and
				// only PARALLEL is read.
				if (null == value)
				{
					break;
				}
				try
				{
					if (JQ.IM(name, "PARALLEL"))
					{
						this.parallel = JQ.AB(JQ.WH(value, ";"), 10);
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
