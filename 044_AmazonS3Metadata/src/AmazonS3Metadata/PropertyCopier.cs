/*
 * When j is false, the base copy runs. Otherwise, each column from I.G() whose other:internalname
 * value fails both ResponseDecoder checks has the row's value under that internal name written
 * again under the column's B() name in lower case.
 */
namespace AmazonS3Metadata
{
	internal class PropertyCopier : gpk
	{
		public override bool QCv()
		{
			bool result = true;
			return result;
		}

		public override void QCA(IPropertyBag row)
		{
			bool copyColumns = j;

			if (!copyColumns)
			{
				base.QCA(row);
			}
			else
			{
				SourceColumn[] columns = I.G();

				foreach (SourceColumn column in columns)
				{
					string internalName = column.rI("other:internalname");

					bool skip = ResponseDecoder.JJ(internalName) || ResponseDecoder.ks(internalName, column.B());

					if (!skip)
					{
						row.LJ(column.B().ToLower(), row.pz(internalName));
					}
				}
			}
		}
	}
}
