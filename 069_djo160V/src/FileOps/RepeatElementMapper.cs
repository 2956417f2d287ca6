/*
 * Turns column rows into path mappings for a JSON get request. RepeatElement is made to end with
 * "/", and one trailing "/" is removed from SubRepeatElement. Each column then gets a path, either
 * its other:xPath value, prefixed when relative, or the repeat element plus the column name. Its
 * other:valueformat picks the delimited, aggregate or element-map keys for the path and name.
 * Finally context.JA receives JsonGetMetadata, the parameters and the caller's sink.
 */
using System;

namespace FileOps
{
internal class RepeatElementMapper
{
	public static void BuildRepeatPaths(RequestContext context, IDataRow[] columns, IDataRow parameters, IResponseSink mType)
	{
		String repeatElement = DataHelper.Op(context.QC("RepeatElement", 0), "");
		if (!repeatElement.EndsWith("/"))
		{
			repeatElement=repeatElement + "/";
		}
		String subRepeatElement = DataHelper.Op(context.np("SubRepeatElement"), "");
		if (!DataHelper.Oa(subRepeatElement))
		{
			if (subRepeatElement.LastIndexOf("/") == subRepeatElement.Length - 1)
			{
				subRepeatElement = StringOps.K(subRepeatElement, 0, subRepeatElement.Length - 1);
			}
		}
		IDataRow[] rows = columns;
		for (int x = 0; x < rows.Length; x++)
		{
			IDataRow column = rows[x];
			String xPath = DataHelper.Op(column.Yh("other:xPath"), "");
			String columnName = column.Yh("columnname");
			if (xPath.Length > 0)
			{
				// With repeat element "/items/", xPath "id" gives "/items/id", "/meta/id" is kept
				// as it is, and an empty xPath with column "name" gives "/items/name".
				if (!xPath.StartsWith("/"))
				{
					xPath=repeatElement + xPath;
				}
			}
			else
			{
				xPath=repeatElement + columnName;
			}
			// The format comparison is lower-cased, so "Delimited" matches; any other or missing
			// format falls through to the element-map keys.
			if (DataHelper.Op(column.Yh("other:valueformat"), "").ToLower().Equals("delimited"))
			{
				parameters.CQ("delimitedpath#", xPath);
				parameters.CQ("delimitedname#", columnName);
			}
			else
			{
				if(DataHelper.Op(column.Yh("other:valueformat"), "").ToLower().Equals("aggregate"))
				{
					parameters.CQ("aggregatepath#", xPath);
					parameters.CQ("aggregatename#", columnName);
				}
				else
				{
					parameters.CQ("elementmappath#", xPath);
					parameters.CQ("elementmapname#", columnName);
				}
			}
		}
		parameters.Jv("repeatelement", repeatElement, 0);
		parameters.CQ("subrepeatelement", subRepeatElement);
		context.JA(new JsonGetMetadata(), parameters, mType);
	}
}
}
