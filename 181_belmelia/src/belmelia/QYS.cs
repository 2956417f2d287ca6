using System;
namespace belmelia
{
	/// <summary>Inserts a row into an OData collection.</summary>
	internal class QYS : QFF, Yl, zY
	{
		protected internal bool j = false;
		/// <summary>Gets any message text produced by the insert command.</summary>
		/// <returns>The message text. This may be empty.</returns>
		public string WI()
		{
			string message = "";
			return message;
		}
		/// <summary>Performs the insert command.</summary>
		/// <param name="context">The execution context.</param>
		public void Wf(QQU context)
		{
			this.D(context);
			this.X(context);
		}
		/// <summary>Performs the insert statement.</summary>
		/// <param name="context">The execution context.</param>
		public void X(QQU context)
		{
			string table = dsn.OO("fromtable");
			vvU[] columns = ez.n((SA)dsu, table);
			string dataType = "";
			bool hasUrl = !rH.Le(dso);
			if (!hasUrl)
			{
				dso = this.N.BI("url");
			}
			for (int index = 0; index < columns.Length; index++)
			{
				bool notKey = !columns[index].G();
				if (!notKey)
				{
					dataType = columns[index].dE("other:internaldatatype");
					break;
				}
			}
			string entitySetUrl = QFF.G(dso, table, context, j);
			bool convertToGmt = dsu.TC("convertdatetimetogmt", false) || dsu.TC("ConvertToGMT", false);
			double version = this.e();
			this.N.gx("odataversion", (this.e()).ToString().Replace(',', '.'));
			bool noUrlId = rH.Le(context.OO("UrlId"));
			if (!noUrlId)
			{
				this.N.gx("sourceid", context.OO("UrlId"));
			}
			else
			{
				this.N.gx("sourceid", entitySetUrl + "(" + this.e(dataType, context.OO("fromid"), version, "", convertToGmt, F(), X(), L(), "", true) + ")/");
			}
			this.N.gx("destinationentityset", context.OO("navigationproperty"));
			Yl insertCommand = new Qpc();
			context.IH(insertCommand, this.N, this);
		}
		/// <summary>Formats a value for use in the entity URL.</summary>
		/// <param name="dataType">The data type of the value.</param>
		/// <param name="value">The value.</param>
		/// <param name="version">The current version of OData.</param>
		/// <returns>The formatted value.</returns>
		public string e(string dataType, string value, double version, string typeName, bool convertToGmt, string firstOption, string secondOption, string thirdOption, string suffix, bool forKey)
		{
			string formatted = Qzl.F(dataType, value, version, typeName, convertToGmt, firstOption, secondOption, thirdOption, suffix, forKey);
			return formatted;
		}

		/// <summary>Implementation of the OnQueryCompleted.</summary>
		/// <param name="result">The completed result.</param>
		public void Nf(QdM result)
		{
			dsn.mW();
		}
	}
}
