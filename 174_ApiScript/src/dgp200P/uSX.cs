/*
 * Extends the uSa collection list with entries for nested structures found inside documents. AO
 * loads the collection names through p and walks every document of each collection, taken from
 * reader when that is set and from a new uNu otherwise. For each node with cwl 4 whose first child
 * has cwl 3, it records the path of names joined by R.G().D. It returns one lXd per collection
 * with the uSa.i columns, then one per distinct recorded path with arrayColumns. A failure while
 * reading a collection goes to R.cr, and the walk goes on with the next collection.
 */
using System;
using System.Data.Common;

namespace dgp200P
{
	internal sealed class uSX : uSa
	{
		private static lST<string> arrayColumns;
		private lST<string> collections;
		private uhS reader;
		private YaP buffer = new YaP();
		static uSX()
		{
			uSX.arrayColumns = new lST<string>();
			uSX.arrayColumns.Add("____INTERNAL_TYPE");
			uSX.arrayColumns.Add("____RELATIONAL_DATAMODEL_ARRAY");
		}
		public override lXd[] AO()
		{
			YlQ<string, string> tables = new YlQ<string, string>();
			// The names are cached in collections and reloaded only when that list is null or
			// empty.
			bool flag = this.collections == null || this.collections.UP() == 0;
			if (flag)
			{
				this.collections = this.p();
			}
			YaX<string> path = new YaX<string>();
			for (int i = 0; i < this.collections.UP(); i++)
			{
				string text = this.collections.cF(i);
				uhS documents = null;
				bool flag2 = this.reader != null;
				if (flag2)
				{
					documents = this.reader;
				}
				else
				{
					documents = new uNu(this.R, this.X, text);
				}
				try
				{
					try
					{
						// The collection name is pushed before the walk and popped in finally, so
						// path is empty again for the next collection even after an exception.
						path.M(text);
						this.CollectTables(tables, documents, path);
					}
					catch (System.Exception ex)
					{
						this.R.cr(NJ.xM(ex), 0);
					}
				}
				finally
				{
					path.u();
				}
			}
			lSQ result = new lSQ();
			using (YaQ<string> enumerator = this.collections.i())
			{
				while (enumerator.MoveNext())
				{
					string text2 = enumerator.Current;
					result.H(new lXd(this.cxx, this.X, text2, "TABLE", null, null, false, uSa.i));
				}
			}
			Yah tableNames = NJ.xn<string, string>(tables);
			while (tableNames.Ah())
			{
				string text3 = (string)tableNames.AF();
				result.H(new lXd(this.cxx, this.X, text3, "TABLE", null, null, false, uSX.arrayColumns));
			}
			return result.H();
		}
		private void CollectTables(YlQ<string, string> tables, uhS documents, YaX<string> path)
		{
			while (documents.EJ())
			{
				uYz document = documents.Eg();
				this.CollectArrays(document, tables, path);
			}
		}
		private void CollectArrays(uYz document, YlQ<string, string> tables, YaX<string> path)
		{
			bool flag = document.cwl == 4;
			if (flag)
			{
				// A cwl 4 node is recorded only when its first child has cwl 3; otherwise it is
				// skipped without visiting its children.
				flag = (document.i() != 0 && document.M(0).cwl == 3);
				if (!flag)
				{
					return;
				}
				// buffer is shared across calls and reset here. If R.G().D were '.', path [orders,
				// items] and node name tags would give orders.items.tags.
				this.buffer.G(0);
				for (int i = 0; i < path.y(); i++)
				{
					string value = path.y(i);
					flag = (this.buffer.B() > 0);
					if (flag)
					{
						this.buffer.wz(this.R.G().D);
					}
					this.buffer.wz(value);
				}
				flag = (this.buffer.B() > 0);
				if (flag)
				{
					this.buffer.wz(this.R.G().D);
				}
				this.buffer.wz(document.P);
				string text = this.buffer.ToString();
				flag = !tables.ContainsKey(text);
				if (flag)
				{
					tables.a(text, text);
				}
			}
			else
			{
				// Nodes without children stop here. A named node pushes its name so that deeper
				// records get a full path, and pops it after its children.
				int num = document.i();
				flag = (num == 0);
				if (flag)
				{
					return;
				}
				flag = (document.P != null);
				if (flag)
				{
					path.M(document.P);
				}
				for (int i = 0; i < num; i++)
				{
					this.CollectArrays(document.M(i), tables, path);
				}
				flag = (document.P != null);
				if (flag)
				{
					path.u();
				}
			}
		}
	}
}
