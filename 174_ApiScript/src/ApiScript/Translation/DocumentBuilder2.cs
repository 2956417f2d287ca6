/*
 * Serializes a BsonNode tree into BSON by walking it recursively through BsonWriter. Without a
 * supplied writer, WriteDocument creates one and wraps the tree in its own document. With a
 * supplied writer, nodes are appended into the caller's open document. GetResult returns the
 * writer's bytes.
 */
using System;

namespace ApiScript.Translation {
internal sealed class DocumentBuilder2 : DocumentFormatterBase {
	private BsonWriter writer;
	public DocumentBuilder2() : this((BsonWriter)null) {
	}
	public DocumentBuilder2(BsonWriter writer) {
		this.writer = writer;
	}
	public void WriteDocument(BsonNode node) {
		bool skip = !(null == writer);
		if (!skip) {
			writer = new BsonWriter(null);
			writer.BeginDocument();
			WriteNode(node, writer);
			writer.EndDocument();
		} else {
			WriteNode(node, writer);
		}
	}
	public object GetResult() {
		object result = writer.ToByteArray();
		return result;
	}
	private static void WriteNode(BsonNode node, BsonWriter writer) {
		int subtype, baseType, index;
		BsonNode child;
		// A binary wrapper node holds the data in child 0 and the subtype as text in child 1. It
		// is written as one binary element (type 5) under the node's own name.
		bool skip = !CollectionSchemaBase.IsBinaryWrapper(node);
		if (!skip) {
			subtype = int.Parse((string)node.GetChildAt(1).Value);
			writer.BeginElement(node.Name, 5, subtype);
			writer.SetValue(node.GetChildAt(0).Value);
			writer.EndElement();
		} else {
			// Same as above, with the wrapper one level down in the node's first child.
			skip = !CollectionSchemaBase.IsBinaryDocument(node);
			if (!skip) {
				subtype = int.Parse((string)node.GetChildAt(0).GetChildAt(1).Value);
				writer.BeginElement(node.Name, 5, subtype);
				writer.SetValue(node.GetChildAt(0).GetChildAt(0).Value);
				writer.EndElement();
			} else {
				// Only the low 8 bits pick the case, but the full Type is passed on; for example,
				// a Type of 259 is handled as 3.
				baseType = node.Type & 255;
				int type = baseType;
				switch (type) {
				case 6:
					break;
				case 3:
				case 4:
					// A nameless container, such as the root, writes its children straight into
					// the enclosing document.
					skip = null == node.Name;
					if (!skip) {
						writer.BeginSimpleElement(node.Name, node.Type);
					}
					for (index = 0; index < node.ChildCount(); index++) {
						child = node.GetChildAt(index);
						WriteNode(child, writer);
					}
					skip = null == node.Name;
					if (!skip) {
						writer.EndElement();
					}
					break;
				case 1:
				case 2:
				case 8:
				case 9:
				case 16:
				case 18:
					writer.BeginSimpleElement(node.Name, node.Type);
					writer.SetValue(string.Concat(node.Value));
					writer.EndElement();
					break;
				case 5:
					writer.BeginSimpleElement(node.Name, node.Type);
					writer.SetValue(string.Concat(node.Value));
					writer.EndElement();
					break;
				case 7:
					writer.BeginSimpleElement(node.Name, node.Type);
					writer.SetValue(string.Concat(node.Value));
					writer.EndElement();
					break;
				case 10:
					writer.BeginSimpleElement(node.Name, node.Type);
					writer.EndElement();
					break;
				case 11:
					writer.BeginSimpleElement(node.Name, node.Type);
					writer.SetValue((string)node.Value);
					writer.EndElement();
					break;
				// This case and the other empty cases, such as type 6, write nothing, so those
				// nodes are dropped.
				case 12:
					break;
				case 13:
					break;
				case 14:
					break;
				case 15:
					break;
				case 17:
					break;
				case 255:
					break;
				case 127:
					break;
				}
			}
		}
	}
}
}
