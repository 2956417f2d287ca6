/*
 * Turns a resource string into rows. After a byte order mark and surrounding whitespace are
 * removed, text wrapped in angle brackets is read as XML, text wrapped in braces or square
 * brackets as JSON, and text containing "#temp" (any case) as a temporary table name. XML and JSON
 * are loaded into a RowCollector whose rows fill the returned array; temporary names are looked up
 * in the map.
 */
using System;

namespace QueryEngine
{
	/// <exclude/>
	///<summary>
	///Builds rows from inline XML or JSON text, or from a temporary table.
	///</summary>
	internal class TableLoader
	{
		public static IEntry[] ResolveRows(BulkRowsTable map, string resource, string tableName, string elementPath, bool allowXml, bool allowJson)
		{
			IEntry[] cachedRows = null;
			resource = StringHelper.RemoveBom(resource);
			resource = StringHelper.TrimWhitespace(resource);
			bool isTemp = false;
			bool isXml = false;
			bool isJson = false;
			// A null or empty resource skips every branch and returns null, not an empty array.
			if (!StringHelper.IsNullOrEmpty(resource))
			{
				if (resource.StartsWith("<") && resource.EndsWith(">"))
				{
					isXml = true;
				}
				else if ((resource.StartsWith("{") && resource.EndsWith("}")) || (resource.StartsWith("[") && resource.EndsWith("]")))
				{
					isJson = true;
				}
				else if ((resource.ToLower().IndexOf("#temp") > 0))
				{
					resource = TextUtil.Substring(resource, 0, resource.ToLower().IndexOf("#temp"));
					isTemp = true;
				}

				if (isXml && allowXml)
				{
					IDocumentNode root = new ReaderFactory().CreateRoot();
					XmlLoader loader = new XmlLoader(root);
					RowCollector collector = new RowCollector();
					loader.SetSink(collector);
					loader.SetValidate(false);
					// Rows come from Row elements under the optional element path: "Items" reads
					// "/Items/Row", and an empty path reads "/Row".
					loader.Load(resource, (!StringHelper.IsNullOrEmpty(elementPath) ? "/" + elementPath : "") + "/Row");
					ConstraintStateList<IEntry> rows = collector.GetRows();
					cachedRows = new IEntry[rows.Count()];
					for (int index = 0; index < rows.Count(); index++)
					{
						cachedRows[index] = rows.Get(index);
					}
				}
				else if (isJson && allowJson)
				{
					IDocumentNode root = new ReaderFactory().CreateRoot();
					JsonLoader loader = new JsonLoader(root);
					RowCollector collector = new RowCollector();
					loader.SetSink((ITableSink)collector);
					loader.SetValidate(false);
					loader.Load(resource, "/json");
					ConstraintStateList<IEntry> rows = collector.GetRows();
					cachedRows = new IEntry[rows.Count()];
					for (int index = 0; index < rows.Count(); index++)
					{
						cachedRows[index] = rows.Get(index);
					}
				}
				else if (isTemp && map != null)
				{
					cachedRows = map.SelectRowsByName(resource);
				}
				else
				{
					// Reached for unrecognized text, and also when a recognized format is not
					// allowed or a temporary name comes with no map.
					string sqlState500 = "500";
					string message500 = "The input for [{0}] was not recognized as a valid table name or aggregate.";
					throw ErrorFactory.CreateException(sqlState500, message500, new object[] { tableName });
				}
			}

			return cachedRows;
		}
	}
}
