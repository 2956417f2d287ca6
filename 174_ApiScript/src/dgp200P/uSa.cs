/*
 * Lists the collections of database X as lXd table entries, each carrying the fixed column list i.
 * p compares R.G().czn.B with uNX.U.B: at or above it, ListCollections pages through a cursor;
 * below it, ReadNamespaces queries system.namespaces with an empty query. In both paths,
 * exceptions go to R.cr, and the names gathered up to that point are returned.
 */
using System;

namespace dgp200P
{
	internal class uSa : uSW
	{
		public static lST<string> i;
		private static urI nameField = urI.j("name", "name");
		static uSa()
		{
			uSa.i = new lST<string>();
			uSa.i.Add("____INTERNAL_TYPE");
			uSa.i.Add("____SOURCE_COLLECTION");
		}
		private lST<string> ReadNamespaces(string database)
		{
			string collectionName = "system.namespaces";
			urv request = new urv(database, collectionName, this.R.G().czg);
			lST<string> names = new lST<string>();
			try
			{
				uuh writer = new uuh(null);
				writer.M();
				writer.x();
				byte[] query = writer.p();
				request.W = query;
				uro cursor = new uro(this.R, request, new urP(this.R.G(), uSa.nameField));
				// For example, with database shop, shop.orders gives orders, shop.orders.$_id_ is
				// skipped, and other.x fails the prefix test.
				string prefix = database + ".";
				while (cursor.AX())
				{
					string text = (string)cursor.Ar(uSa.nameField.G("name"));
					// Index entries (names holding ".$") are skipped; only names in this database are
					// kept, with the database prefix cut off.
					bool flag = text.Contains(".$");
					if (!flag)
					{
						flag = text.StartsWith(prefix);
						if (flag)
						{
							names.Add(Yav.u(text, text.IndexOf(".") + 1));
						}
					}
				}
				cursor.EI();
			}
			catch (System.Exception ex)
			{
				this.R.cr(NJ.xM(ex), 0);
			}
			return names;
		}
		private lST<string> ListCollections(string database)
		{
			lST<string> names = new lST<string>();
			urv request = new urv(database, uNN.O, this.R.G().czg);
			request.W = uNN.M(this.R.G().czn.B);
			request.U = -1;
			try
			{
				urI[] statusFields = urI.G("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
				urI firstBatch = urI.j("cursor.firstBatch", "cursor.firstBatch");
				urI nextBatch = urI.j("cursor.nextBatch", "cursor.nextBatch");
				// The four leading empty names keep slots 0 to 3 for the status fields, so name
				// and type are read at 4 and 5.
				urI[] fields = urI.G(",,,,name,type", ",,,,name,type");
				urM firstMapper = new urz(this.R.G(), firstBatch, fields, statusFields);
				urM nextMapper = new urz(this.R.G(), nextBatch, fields, statusFields);
				// statusFields.Length - 1 is 3, the index of cursor.id.
				uSG cursor = new uSP(this.R, request, firstMapper, nextMapper, statusFields.Length - 1);
				while (cursor.AX())
				{
					// A row that fails uuG.j on slot 0 is passed to R.cr with its code and errmsg.
					// Otherwise, entries whose type is VIEW are left out.
					bool flag = uuG.j(cursor, 0);
					if (!flag)
					{
                        uha handler = R;
                        string message = "Error code: [{0}] - \"{1}\".";
                        object[] args = new object[]
                        {
                         cursor.Ar(1),
                        cursor.Ar(2)
                        };
                        handler.cr(uNS.D(message, args), 0);
					}
					else
					{
						string text = (string)cursor.Ar(5);
						flag = NJ.wP("VIEW", text);
						if (!flag)
						{
							names.Add((string)cursor.Ar(4));
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				this.R.cr(NJ.xM(ex), 0);
			}
			return names;
		}
		protected internal lST<string> p()
		{
			bool flag = this.R.G().czn.B >= uNX.U.B;
			lST<string> result;
			if (flag)
			{
				result = this.ListCollections(this.X);
			}
			else
			{
				result = this.ReadNamespaces(this.X);
			}
			return result;
		}
		public override lXd[] AO()
		{
			lST<string> names = this.p();
			// A null list gives an empty array; otherwise AO returns one lXd per name, in list
			// order.
			bool flag = names == null;
			lXd[] result;
			if (flag)
			{
				result = new lXd[0];
			}
			else
			{
				lXd[] array = new lXd[names.UP()];
				for (int i = 0; i < names.UP(); i++)
				{
					string text = names.cF(i);
					lXd table = new lXd(this.cxx, this.X, text, "TABLE", null, null, false, uSa.i);
					array[i] = table;
				}
				result = array;
			}
			return result;
		}
	}
}
