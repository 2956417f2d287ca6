using System;
using System.Linq;

namespace owo240q
{
	/*========================================================================
	 *	This class represents SQL PUT commands. It parses PUT command strings
	 *	into the structured data stored in this class and then generates such
	 *	a SQL command from the stored data.
	 *	https://docs.snowflake.net/manuals/sql-reference/sql/put.html
	 *=======================================================================*/
	internal class RYW : RYQ
	{
		private int parallel;            //  parallel
		private string contentHash;      //  ContentHash
		private string stageUrl;          //  stage URL
		private string sourceUrl;          //  source/local URL
		private string sql;          //  SQL string
		private bool overwrite = false;    //  OVERWRITE
		private bool autoCompress = true;      //  AUTO_COMPRESS
		private string sourceCompression = "AUTO_DETECT"; // SOURCE_COMPRESSION


		public RYW(aT dialect)
			: base(dialect)
		{ }

		public RYW(aT dialect, string sql)
			: base(dialect)
		{
			// PARALLEL defaults to 4 unless the options override it.
			parallel = 4;
			this.sql = sql;
			RYv reader = new RYv(sql);
			string token = "";
			while (!reader.q())
			{
				token = reader.u();
				// The first token after PUT is the local source and the second is the stage.
				// Everything after the stage is read as options.
				if (JQ.IM(token, "put"))
				{
				}
				else if (JQ.Wx(this.sourceUrl))
				{
					this.sourceUrl = token;
				}
				else if (JQ.Wx(stageUrl))
				{
					stageUrl = token;
					break;
				}
			}
			this.ParseProperties(new RuO(reader.J()));
		}

		public override void Hp(eWY a)
		{
		}

		
		//	This method returns a clone of this object.
		public override object kt()
		{
			RYW copy = new RYW(null);

			copy.stageUrl = this.stageUrl;
			copy.parallel = this.parallel;
			copy.contentHash = this.contentHash;
			copy.overwrite = this.overwrite;
			copy.sql = this.sql;
			copy.sourceUrl = this.sourceUrl;
			copy.autoCompress = this.autoCompress;
			copy.sourceCompression = this.sourceCompression;

			return copy;
		}

		
		public override string yt()
		{
			string url = this.stageUrl;

			return url;
		}

		/*====================================================================
		 *	This method generates a SQL string for this object.
		 *===================================================================*/
		public override string yH()
		{
			// SQL is rebuilt only when a ContentHash option was given. Otherwise the original text
			// is returned unchanged.
			if (!JQ.Wx(this.contentHash))
			{
				Ruv command = new Ruv();

				command.xe("PUT '").xe(this.sourceUrl).xe("' ");
				command.xe(this.stageUrl).xe(" ");

				if (!autoCompress)
				{
					command.xe("AUTO_COMPRESS").xe("=").xe("FALSE ");
				}

				if (!JQ.Wx(this.sourceCompression) && !JQ.IM(this.sourceCompression, "AUTO_DETECT"))
				{
					command.xe("SOURCE_COMPRESSION").xe("=").xe(this.sourceCompression).xe(" ");
				}

				if (this.overwrite)
				{
					command.xe("OVERWRITE").xe("=").xe("TRUE ");
				}

				// Every clause ends in a space, so the last character is dropped.
				return Rui.o(command, 0, command.a() - 1); // remove trailing space character
			}
			else
			{
				return this.sql;
			}
		}

		
		//	This method returns the source file URL of the PUT command,
		//	without a 'file://' prefix.
		public string m()
		{
			if (JQ.YY(this.sourceUrl, "file://", true))
			{
				return this.sourceUrl.Substring("file://".Length);
			}
			else
			{
				return this.sourceUrl;
			}
		}

		
		//	This method determines the value of the OVERWRITE property.
		public bool w()
		{
			bool value = this.overwrite;

			return value;
		}

		
		//	This method determines the value of the PARALLEL property.
		public int R()
		{
			int value = this.parallel;

			return value;
		}

		
		//	This method determines the value of the AUTO_COMPRESS property.
		public bool S()
		{
			bool value = this.autoCompress;

			return value;
		}

		
		//	This method determines the value of the SOURCE_COMPRESSION property.
		public string b()
		{
			string value = this.sourceCompression;

			return value;
		}

		
		//	This method determines the value of the ContentHash property.
		public string P()
		{
			string value = this.contentHash;

			return value;
		}

		
		/*====================================================================
		 *	This method parses the optional properties of a PUT command.
		 *===================================================================*/
		private void ParseProperties(RuO tokens)
		{
			epX<string> terms = new epX<string>();
			while (tokens.Od())
			{
				// The options are split on '=', space and ';' into alternating name and value
				// terms. For example "PARALLEL=8 OVERWRITE=TRUE" gives PARALLEL, 8, OVERWRITE,
				// TRUE.
				terms.Add(tokens.J("= ;"));
			}
			for (int i = 0; i < terms.HF(); i += 2)
			{
				string name = terms.tC(i);
				string value = i + 1 < terms.HF() ? terms.tC(i + 1) : null;
				// A trailing name without a value ends parsing.
				if (null == value)
				{
					break;
				}
				// A bad value is ignored, and the field keeps its earlier value.
				try
				{
					if (JQ.IM(name, "PARALLEL"))
					{
						// An unparsable PARALLEL falls back to 4, and an unparsable boolean falls
						// back to its default.
						this.parallel = JQ.AB(JQ.WH(value, ";"), 4);
					}
					else if (JQ.IM(name, "AUTO_COMPRESS"))
					{
						this.autoCompress = JQ.AO(JQ.WH(value, ";"), true);
					}
					else if (JQ.IM(name, "SOURCE_COMPRESSION"))
					{
						this.sourceCompression = JQ.WH(value, ";");
					}
					else if (JQ.IM(name, "OVERWRITE"))
					{
						this.overwrite = JQ.AO(JQ.WH(value, ";"), false);
					}
					else if (JQ.IM(name, "ContentHash"))
					{
						this.contentHash = JQ.WH(value, ";");
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
