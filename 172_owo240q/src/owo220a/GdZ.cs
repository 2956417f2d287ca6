/*
 * Turns a column description into an XWs record, first mapping the type text in q to a type name,
 * size and scale. ResolveDataType writes these into private fields, which L then passes to XWs
 * together with the public fields and any sf_internaltype extra info.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace owo220a
{
	internal class GdZ
	{
		public XWs L(int columnIndex, bool mapIntegers)
		{
			XEA<string> extraInfo = this.ResolveDataType(mapIntegers);
			XWs result = new XWs(columnIndex, this.N, this.a, this.e, this.e, this.b, this.b, XhF.w(this.dataTypeName), 0, this.columnSize, this.W, this.columnScale, false, false, false, this.d, false, false, false, "", null, extraInfo);
			return result;
		}

		private XEA<string> ResolveDataType(bool mapIntegers)
		{
			XEA<string> extraInfo = null;
			if (IF.Uj(this.q, "fixed"))
			{
				// With zero scale and mapIntegers set, precision W picks the smallest integer
				// type. For example, W=5 gives int with size 10, W=18 gives bigint with size 19,
				// and W over 18 gives decimal with size 38.
				if (this.R == 0 && mapIntegers)
				{
					if (this.W <= 2)
					{
						this.dataTypeName = "tinyint";
						this.columnScale = 0;
						this.columnSize = 3;
					}
					else if (this.W <= 4)
					{
						this.dataTypeName = "smallint";
						this.columnScale = 0;
						this.columnSize = 5;
					}
					else if (this.W <= 9)
					{
						this.dataTypeName = "int";
						this.columnScale = 0;
						this.columnSize = 10;
					}
					else if (this.W <= 18)
					{
						this.dataTypeName = "bigint";
						this.R = 0;
						this.columnSize = 19;
					}
					else
					{
						this.dataTypeName = "decimal";
						this.R = 0;
						this.columnSize = 38;
					}
				}
				else
				{
					// Otherwise, fixed keeps its own precision and scale; for example, W=12 and
					// R=2 give decimal with size 12 and scale 2.
					this.dataTypeName = "decimal";
					this.columnScale = this.R;
					this.columnSize = this.W;
				}
			}
			else if (IF.Uj(this.q, "real"))
			{
				this.dataTypeName = "real";
				this.columnSize = 8;
			}
			else if (IF.Uj(this.q, "boolean"))
			{
				this.dataTypeName = this.q;
			}
			else if (IF.Uj(this.q, "text"))
			{
				this.dataTypeName = "string";
				this.columnSize = this.S;
			}
			else if (IF.Uj(this.q, "date") || IF.Uj(this.q, "time"))
			{
				// Date, time and timestamp types keep their original name in extraInfo under
				// sf_internaltype, while every other branch returns null extraInfo.
				this.dataTypeName = this.q;
				extraInfo = new XEA<string>();
				extraInfo.Add("sf_internaltype");
				extraInfo.Add(this.q);
			}
			else if (this.q.ToLower().StartsWith("timestamp"))
			{
				this.dataTypeName = "timestamp";
				extraInfo = new XEA<string>();
				extraInfo.Add("sf_internaltype");
				extraInfo.Add(this.q);
			}
			else if (IF.Uj(this.q, "binary"))
			{
				this.dataTypeName = "binary";
				this.columnSize = this.h;
			}
			else
			{
				this.dataTypeName = "string";
				this.columnSize = this.S;
			}
			return extraInfo;
		}

		public string b;

		public string N;

		public string a;

		public string e;

		public int h;

		public int R;

		public int W;

		public string q;

		public bool d;

		public string daq;

		public int S;

		private int columnSize;

		private int columnScale;

		private string dataTypeName;
	}
}
