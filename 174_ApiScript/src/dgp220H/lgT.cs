/*
 * Builds the column list of a collection by reading its documents. Ar parses the query and picks a
 * reader; Sample walks every returned document and collects statistics in an lNb; lrZ.Y turns
 * those into columns, and an extra _index column is appended. Scan walks each document tree
 * against the query's field selection and passes matching nodes to D. At takes another route and
 * asks lvX for the columns.
 */
using System;

namespace dgp220H
{
	/// <summary>Discovers the columns of a collection by sampling its documents.</summary>
	internal sealed class lgT : lrZ
	{
		public lgT(lmK connection, string name) : base(connection, name)
		{
		}

		protected internal override XFN[] Ar(string table, string query)
		{
			XgD parsed = new XgD(query);
			lgj select = lgj.T(parsed);
			string queryText = select.y;
			lqO fields = select.A;
			lmh reader;
			// An already set reader dic wins; otherwise dia.dkm picks lgm, a dki of -1 picks lhs,
			// and any other value picks lNh.
			if (dic != null)
			{
				reader = dic;
			}
			else if (dia.dkm)
			{
				reader = new lgm(dhz, table, queryText);
			}
			else if (dia.dki == -1)
			{
				reader = new lhs(dhz, table, queryText);
			}
			else
			{
				reader = new lNh(dhz, table, queryText);
			}
			lNb sample = Sample(reader, fields, query);
			Xma<XFN> columns = lrZ.Y(sample, dib, table, dhz);
			BsonTypeStatistics indexColumn = new BsonTypeStatistics(lrZ.X("_index", dia.x), true);
			// The _index column gets one count at type slot 16, so it has a type without any
			// sample.
			indexColumn.O[16]++;
			XFN item = lrZ.Mw.Y(columns.bc(), dib, table, query, indexColumn, dhz);
			columns.Add(item);
			XFN[] result = columns.n(typeof(XFN));
			return result;
		}

		protected internal override XFN[] At(string table, object restrictions)
		{
			try
			{
				lvX source = new lvX(dhz.B(), dhz, dib);
				XFN[] result = source.At(table, restrictions);
				return result;
			}
			catch (Exception ex)
			{
				// The message is rebuilt with yh.FM, and the original exception is kept as the
				// inner exception.
				throw new Exception(yh.FM(ex), ex);
			}
		}

		private void Scan(lNb sample, lrw node, lqO fields)
		{
			if (node.h != null && node.D != null)
			{
				// A node is only examined when it matches the selected field name or its D has E
				// equal to 4; other nodes with h and D set are skipped along with their subtrees.
				if (node.h.Equals(fields.x) || node.D.E == 4)
				{
					// When fields.w is set, a child with dgj set sends the node itself to D and
					// stops the loop. A child without dgj instead sends each of its own children
					// to D, with D cleared.
					if (fields.w)
					{
						for (int i = 0; i < node.w(); i++)
						{
							lrw child = node.R(i);
							if (child.dgj != null)
							{
								node.D = null;
								D(sample, node, false);
							}
							else
							{
								for (int j = 0; j < child.w(); j++)
								{
									lrw grandChild = child.R(j);
									grandChild.D = null;
									D(sample, grandChild, false);
								}
							}
							if (child.dgj != null)
							{
								break;
							}
						}
						return;
					}
					// Children of a node with E 3 are matched against the first nested selection;
					// children of a node with E 4 are matched against the same selection.
					lqO childFields = (node.E == 3) ? fields.dlg.Ay(0) : fields;
					if (node.E == 3 || node.E == 4)
					{
						for (int k = 0; k < node.w(); k++)
						{
							lrw child = node.R(k);
							Scan(sample, child, childFields);
						}
					}
				}
			}
			else
			{
				// Nodes lacking h or D only act as containers: every child is scanned with the
				// same selection.
				for (int i = 0; i < node.w(); i++)
				{
					lrw child = node.R(i);
					Scan(sample, child, fields);
				}
			}
		}

		private lNb Sample(lmh reader, lqO fields, string query)
		{
			lNb sample = new lNb(query);
			bool idAdded = false;
			while (true)
			{
				bool hasRow = false;
				try
				{
					// A failing read is reported through dhz.Al and ends the sampling the same way
					// as the end of the data.
					hasRow = reader.HF();
				}
				catch (Exception ex)
				{
					dhz.Al(yh.FM(ex), 0);
				}
				if (!hasRow)
				{
					break;
				}
				lrw document = reader.Hu();
				// The _id column is built once, from the first document only. It counts the
				// document's type byte and, if dia.m, records the length of the value's text form.
				if (!idAdded)
				{
					lrw idValue = document.o("_id");
					BsonTypeStatistics idColumn = new BsonTypeStatistics(lrZ.X("P_id", dia.x), true);
					idColumn.O[idValue.E & 255]++;
					if (dia.m)
					{
						c.WJ(idValue);
						string value = (string)c.Hq();
						idColumn.s = Math.Max(idColumn.s, value.Length);
					}
					sample.I.Add(idColumn);
					idAdded = true;
				}
				Scan(sample, document, fields.dlg.Ay(0));
			}
			return sample;
		}
	}

}
