/*
 * Builds column metadata for one table from a Swagger definition downloaded by the table's name.
 * Ao first collects the tags of paths that have a csO operation, then walks every operation.
 * Operations sharing such a tag contribute response columns, while parameters supply key columns,
 * filters and writable body fields. The kuf fields filled by this walk are read by WriteColumns,
 * which emits one row per column in Kq order, and by WritePseudoColumns, which adds rows for
 * filters that match no column.
 */
using System;
using System.Collections;

namespace fn220P
{
	internal class IyP : Iyx, Mj
	{
		internal sealed class Kp
		{
			public string P;

			public string O;

			public string l;

			public string F;

			public Kp(string name, string dataType, string description, string internalName)
			{
				P = name;
				O = dataType;
				l = description;
				// Internal names beginning with "Items" lose their "Items/" segment, so
				// "Items/Amount" becomes "Amount".
				if (internalName.StartsWith("Items"))
				{
					internalName = fc.xE(internalName, "Items/", "");
				}
				F = internalName;
			}
		}

		internal sealed class Ky
		{
			public string C;

			public string u;

			public string y;

			public Ky(string name, string dataType, string description)
			{
				C = name;
				u = dataType;
				y = description;
			}
		}

		/// <summary>
		/// Puts a column named "id" first, then names containing "id" in any case, then the rest by
		/// CompareTo. For example, "Amount", "ReportId" and "id" sort as "id", "ReportId",
		/// "Amount".
		/// </summary>
		internal sealed class Kq : IComparer
		{
			public int Compare(object left, object right)
			{
				string leftName = ((Kp)left).P;
				string rightName = ((Kp)right).P;
				if (fc.wO(leftName, "id") && !fc.wO(leftName, rightName))
				{
					return -1;
				}
				if (fc.wO(rightName, "id") && !fc.wO(leftName, rightName))
				{
					return 1;
				}
				if (leftName.ToLower().Contains("id") && !rightName.ToLower().Contains("id"))
				{
					return -1;
				}
				if (!leftName.ToLower().Contains("id") && rightName.ToLower().Contains("id"))
				{
					return 1;
				}
				return leftName.CompareTo(rightName);
			}
		}

		private sealed class MethodComparer : System.Collections.Generic.IComparer<Ioc>
		{
			public int Compare(Ioc left, Ioc right)
			{
				int result = fc.gM(((object)left).ToString(), ((object)right).ToString());
				return result;
			}
		}

		private Igd swagger = new Igd();

		private string currentDefinition = "";

		private kty<Kp> columns = new kty<Kp>();

		private kuf<string, string> getOperationTags = new kuf<string, string>();

		private kuf<string, string> pathParameters = new kuf<string, string>();

		private kuf<string, string> writableColumns = new kuf<string, string>();

		private kuf<string, string> addedColumns = new kuf<string, string>();

		private kuf<string, string> arrayColumns = new kuf<string, string>();

		private kuf<string, Ky> filters = new kuf<string, Ky>();

		public void Ao(kwM context)
		{
			t(context);
			// csr holds the table's metadata, and D is replaced by the table name csr reports,
			// which then forms the download address.
			csr = dl.r(context, D, true);
			D = csr.e();
			swagger = new Igv().G(base.G, "https://developer.concur.com/api-explorer/v3-0/" + D + ".swagger2.json");
			kuf<string, Igh> paths = swagger.O();
			// Tags must be collected before ReadPaths, which tests each operation's tags against
			// them.
			CollectGetOperationTags(paths);
			ReadPaths(paths);
			WriteColumns();
			WritePseudoColumns();
			Igv.lR();
		}

		private void ReadPaths(kuf<string, Igh> paths)
		{
			foreach (string pathName in paths.e())
			{
				Igh path = paths.t(pathName);
				kuf<Ioc, IgI> operations = path.G();
				Nou<Ioc> methods = new Nou<Ioc>();
				foreach (Ioc method in operations.e())
				{
					methods.Add(method);
				}
				fc.gx(methods, new MethodComparer());
				for (int i = 0; i < methods.pN(); i++)
				{
					Ioc method = methods.RM(i);
					IgI operation = operations.t(method);
					kty<string> tags = operation.x();
					// Each matching tag rereads the operation's definition, and ReadProperties
					// drops the repeated columns through addedColumns.
					foreach (string tag in tags)
					{
						if (getOperationTags.ContainsKey(tag))
						{
							ReadDefinition(swagger.P(operation), "", "", D);
						}
					}
					ReadParameters(operation);
					// On the Users table a loginid filter named "user" is added. A column whose
					// fc.Yc name is loginid gets that filter name, and WritePseudoColumns leaves
					// this filter out.
					if (fc.wO(D, "Users"))
					{
						filters.a("loginid", new Ky("user", "string", "The loginId of the user"));
					}
				}
			}
		}

		private void ReadParameters(IgI operation)
		{
			foreach (IoI parameter in operation.L())
			{
				// Path parameters mark key columns, query parameters other than limit and offset
				// become filters, and body parameters name writable fields.
				if (parameter is IgR)
				{
					IgR pathParameter = (IgR)(object)parameter;
					pathParameters.a(pathParameter.iV(), string.Concat(parameter.iq()));
				}
				else if (parameter is Igf)
				{
					Igf queryParameter = (Igf)(object)parameter;
					string name = parameter.iV();
					if (!fc.wO(name, "limit") && !fc.wO(name, "offset"))
					{
						filters.a(fc.Yc(queryParameter.iV()), new Ky(queryParameter.iV(), queryParameter.ii(), queryParameter.iM()));
					}
				}
				else if (parameter is Ioo)
				{
					ReadBodySchema((Ioo)(object)parameter);
				}
			}
		}

		private void ReadBodySchema(Ioo bodyParameter)
		{
			// Strips "#/definitions/" from the body's reference. An empty name, or one not among
			// the definitions, adds nothing.
			string definitionName = bodyParameter.O().kl();
			definitionName = fc.xE(definitionName, "#/definitions/", "");
			if (fc.UY(definitionName) || !swagger.n().ContainsKey(definitionName))
			{
				return;
			}
			kuf<string, Iuz> properties = ((IgN)(object)swagger.n().t(definitionName)).d();
			foreach (string propertyName in properties.e())
			{
				if (properties.t(propertyName) is Igo)
				{
					ReadNestedSchema(propertyName, propertyName);
				}
				else
				{
					writableColumns.a(propertyName, "");
				}
			}
		}

		private void ReadNestedSchema(string definitionName, string prefix)
		{
			kuf<string, Iuz> properties = ((IgN)(object)swagger.n().t(definitionName)).d();
			foreach (string propertyName in properties.e())
			{
				if (properties.t(definitionName) is Igo)
				{
					ReadNestedSchema(propertyName, prefix + propertyName);
				}
				else
				{
					// Nested names are joined without a separator, so prefix "Owner" and property
					// "Name" give "OwnerName".
					writableColumns.a(prefix + propertyName, "");
				}
			}
		}

		private void ReadDefinition(string definitionName, string pathPrefix, string namePrefix, string tableName)
		{
			// Only a non-empty name that differs from currentDefinition is read, and a definition
			// with null properties adds nothing.
			if (!fc.UY(definitionName) && !currentDefinition.Equals(definitionName))
			{
				IgN definition = (IgN)(object)swagger.n().t(definitionName);
				kuf<string, Iuz> properties = definition.d();
				if (properties != null)
				{
					ReadProperties(properties, pathPrefix, namePrefix, tableName);
				}
			}
		}

		private void ReadProperties(kuf<string, Iuz> properties, string pathPrefix, string namePrefix, string tableName)
		{
			foreach (string propertyName in properties.e())
			{
				Iuz property = properties.t(propertyName);
				// The column name is fc.Uq of the name prefix joined to fc.Uq of the property
				// name. pathPrefix joins the raw names with "/" and becomes the internal name.
				string columnName = fc.Uq(namePrefix + fc.Uq(propertyName));
				if (property is Igo)
				{
					// An Igo property refers to another definition. That definition is read with
					// this property appended to both prefixes, which flattens nested objects into
					// columns.
					string reference = ((Igo)(object)property).x();
					currentDefinition = "";
					ReadDefinition(reference, pathPrefix + propertyName + "/", namePrefix + fc.Uq(propertyName), tableName);
				}
				else
				{
					// A leading "Items" is removed from longer names, so "ItemsAmount" becomes
					// "Amount", while a name of exactly "Items" stays.
					if (columnName.StartsWith("Items") && columnName.Length > 5)
					{
						columnName = fc.xE(columnName, "Items", "");
					}
					if (!addedColumns.ContainsKey(columnName) && !columnName.Equals("NextPage"))
					{
						Kp column = new Kp(columnName, GetDataType(property), property.iX(), pathPrefix + propertyName);
						columns.Add(column);
						addedColumns.a(columnName, "");
					}
				}
				// Ioy properties are recorded so that WriteColumns flags them with
				// other:isArrayOfPrimitives.
				if (property is Ioy)
				{
					arrayColumns.a(columnName, "");
				}
			}
		}

		private string GetDataType(Iuz property)
		{
			// Maps formats to column types, for example "int64" to "long". Other formats pass
			// through unchanged, and an empty format falls back to property.kS().
			string format = property.kc();
			if (fc.wO(format, "int32"))
			{
				format = "integer";
			}
			else if (fc.wO(format, "int64"))
			{
				format = "long";
			}
			else if (fc.wO(format, "date-time"))
			{
				format = "datetime";
			}
			else if (fc.wO(format, "double"))
			{
				format = "decimal";
			}
			return fc.UY(format) ? property.kS() : format;
		}

		private void CollectGetOperationTags(kuf<string, Igh> paths)
		{
			foreach (string pathName in paths.e())
			{
				Igh path = paths.t(pathName);
				kuf<Ioc, IgI> operations = path.G();
				if (!operations.ContainsKey(Ioc.csO))
				{
					continue;
				}
				IgI getOperation = path.P();
				kty<string> tags = getOperation.x();
				foreach (string tag in tags)
				{
					getOperationTags.a(tag, "");
				}
			}
		}

		private void WriteColumns()
		{
			string catalog = css.hB();
			string schema = css.hj();
			columns.Sort(new Kq());
			foreach (Kp column in columns)
			{
				string name = column.P;
				T.Du("TableName", D);
				T.Du("ColumnName", name);
				T.Du("DataTypeName", column.O);
				T.Du("Description", column.l);
				T.Du("BaseCatalogName", catalog);
				T.Du("BaseSchemaName", schema);
				T.Du("other:internalName", column.F);
				// Columns not found in any body schema are read-only; writable ones post under
				// their internal name.
				if (!writableColumns.ContainsKey(name))
				{
					T.Du("IsReadOnly", "true");
				}
				else
				{
					T.Du("other:postDataName", column.F);
				}
				// Custom and OrgUnit columns containing "Value" become writable and post under the
				// name without "Value", so "Custom1Value" posts as "Custom1".
				if ((name.StartsWith("Custom") || name.StartsWith("OrgUnit")) && name.Contains("Value"))
				{
					string postDataName = fc.xE(name, "Value", "");
					T.Du("other:postDataName", postDataName);
					T.Du("IsReadOnly", "false");
				}
				// Path parameters, and names that ktq.RT matches against "id", become keys.
				if (pathParameters.ContainsKey(name) || ktq.RT(name, "id"))
				{
					T.Du("other:isPathParameter", "true");
					T.Du("IsKey", "true");
				}
				if (filters.ContainsKey(fc.Yc(name)))
				{
					T.Du("other:filterName", filters.t(fc.Yc(name)).C);
				}
				if (arrayColumns.ContainsKey(name))
				{
					T.Du("other:isArrayOfPrimitives", "true");
				}
				T.Nc();
			}
		}

		private void WritePseudoColumns()
		{
			string catalog = css.hB();
			string schema = css.hj();
			foreach (string key in filters.e())
			{
				Ky filter = filters.t(key);
				// A filter becomes a pseudo column only when no added column has its fc.Uq name
				// with "Id" replaced by "ID". The Users table's "user" filter is never emitted.
				if (!addedColumns.ContainsKey(fc.Uq(fc.xE(filter.C, "Id", "ID"))) && (!fc.wO(D, "Users") || !fc.wO(filter.C, "user")))
				{
					T.Du("TableName", D);
					T.Du("IsPseudoColumn", "true");
					T.Du("Description", filter.y);
					T.Du("DataSourceDataType", filter.u);
					T.Du("ColumnName", GetPseudoColumnName(filter.C));
					T.Du("BaseCatalogName", catalog);
					T.Du("BaseSchemaName", schema);
					T.Du("other:filterName", filter.C);
					T.Nc();
				}
			}
		}

		private string GetPseudoColumnName(string filterName)
		{
			// "User" maps to "LoginId"; every other name takes its fc.Uq form plus "_p".
			if (fc.wO(filterName, "User"))
			{
				filterName = "LoginId";
			}
			else
			{
				filterName = fc.Uq(filterName) + "_p";
			}
			return filterName;
		}

		public string yS()
		{
			string result = null;
			return result;
		}
	}
}
