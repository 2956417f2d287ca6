/*
 * Serializes a delete command into bytes: the collection name, then a deletes array holding one
 * entry per property bag, each matching on that bag's _id, or a single entry using the statement's
 * filter when no bags are given. Every entry carries a limit of 1 or 0, chosen by
 * Config.SingleRemove.
 */
using System;

namespace DataProvider
{
	internal sealed class DeleteCommand : QueryTranslatorBase
	{
		private readonly IPropertyBag[] values;
		protected internal DeleteCommand (IDataSource c, ConnectionSettings it, IPropertyBag[] values)
			: base (c, it)
		{
			this.values = values;
		}

		protected internal override byte[] GetOpeningBytes ()
		{

			BsonDocumentWriter msb = new BsonDocumentWriter (null);
			msb.BeginDocument ();
			msb.BeginElement ("delete", 2);
			msb.SetValue (Schema.GetName ());
			msb.EndElement ();

			msb.BeginElement ("deletes", 4);
			if (values != null && values.Length > 0) {
				for (int i = 0; i < values.Length; i++) {
					// A lookup that throws leaves idValue empty, and the entry is still written,
					// instead of the whole command stopping.
					String idValue = "";
					try {
						idValue = values [i].GetValue ("_id");
					} catch (Exception) {
					}

					// Array entries are keyed by their index as text, so three bags give entries
					// 0, 1 and 2.
					msb.BeginElement (i + "", 3);

					msb.BeginElement ("q", 3);
					BinaryExpression oexp = new BinaryExpression (new SourceMapping ("_id"), OperatorKind.Equal, new BindingExpression (new SqlValue (ValueKind.String, idValue)));
					WriteExpression (msb, oexp);
					msb.EndElement ();

					msb.BeginElement ("limit", 1);
					if (Config.SingleRemove)
						msb.SetValue ("1");
					else
						msb.SetValue ("0");

					msb.EndElement ();
					msb.EndElement ();

				}
			} else {
				msb.BeginElement ("0", 3);

				msb.BeginElement ("q", 3);
				WriteExpression (msb, Options);
				msb.EndElement ();

				msb.BeginElement ("limit", 1);
				if (Config.SingleRemove)
					msb.SetValue ("1");
				else
					msb.SetValue ("0");

				msb.EndElement ();
				msb.EndElement ();
			}

			msb.EndElement ();
			msb.EndDocument ();

			byte[] bytes = msb.ToBytes ();

			return bytes;
		}
	}
}
