/*
 * Classifies a query for the validator base. It walks the QueryList tree looking for NATIVEQUERY
 * references and for tables named like the built-in metadata tables, then turns what it finds into
 * a validation level. ValidateQuery resets both instance flags before each scan, because ScanNodes
 * only ever sets them to true and a result from an earlier call would otherwise carry over.
 * Precedence is fixed: mnV.y(this.C) or a native query gives Passthrough, otherwise a metadata
 * table gives Partial, otherwise Supported.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration.Provider;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using BigQueryConnector;
using ZU;
using mj;
using rp;
using rq;
using z;

namespace BigQueryConnector
{
	internal class NativeQueryValidator : QueryValidatorBase
	{
		private bool hasNativeQuery;

		private bool hasMetadataTable;

		/// <summary>
		/// Names are compared through StringUtils.BY with Projects, Datasets, PartitionsList and
		/// PartitionsValues.
		/// </summary>
		public static bool IsMetadataTable(string tableName)
		{
			bool flag = StringUtils.BY(tableName, "Projects") || StringUtils.BY(tableName, "Datasets") || StringUtils.BY(tableName, "PartitionsList") || StringUtils.BY(tableName, "PartitionsValues");
			return flag;
		}

		/// <summary>
		/// Only QueryList nodes are inspected. References for which J() holds are scanned
		/// recursively through m(), so a nested NATIVEQUERY still marks the whole query. A metadata
		/// match needs J(), h() and GS() all false.
		/// </summary>
		protected internal void ScanNodes(QueryNode node)
		{
			bool flag = node is QueryList;
			if (flag)
			{
				QueryList query = (QueryList)node;
				Cursor2<DatasetReference> cursor = query.Q().O();
				try
				{
					while (cursor.MoveNext())
					{
						DatasetReference current = cursor.Current;
						flag = (current.GS() && StringUtils.BY(current.v(), "NATIVEQUERY"));
						if (flag)
						{
							this.hasNativeQuery = true;
						}
						bool flag2 = !current.J() && !current.h() && !current.GS();
						flag = (flag2 && NativeQueryValidator.IsMetadataTable(current.v()));
						if (flag)
						{
							this.hasMetadataTable = true;
						}
						flag = current.J();
						if (flag)
						{
							this.ScanNodes(current.m());
						}
					}
				}
				finally
				{
					flag = (cursor != null);
					if (flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
		}

		protected internal override ValidationResult ValidateQuery(QueryNode node)
		{
			bool flag = mnV.y(this.C);
			ValidationResult result;
			if (flag)
			{
				result = this.f(ValidationLevel.Passthrough);
			}
			else
			{
				this.hasMetadataTable = false;
				this.hasNativeQuery = false;
				this.ScanNodes(node);
				flag = this.hasNativeQuery;
				if (flag)
				{
					result = this.f(ValidationLevel.Passthrough);
				}
				else
				{
					flag = this.hasMetadataTable;
					if (flag)
					{
						result = this.f(ValidationLevel.Partial);
					}
					else
					{
						result = this.f(ValidationLevel.Supported);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Always accepts, whatever the column list holds.
		/// </summary>
		protected internal override bool AcceptsNodeList(ExpressionList<ColumnExpr> columns)
		{
			bool result = true;
			return result;
		}
	}
}
