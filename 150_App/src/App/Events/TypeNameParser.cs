/*
 * Parses a type string into a ParsedType tree by recursive descent over one shared TokenReader.
 * ParseType reads the leading token and dispatches to a builder for MAP, STRUCT, ARRAY, decimal,
 * varchar or char; any other token is treated as a plain type name. The composite builders call
 * ParseType again for their inner types, so nesting such as MAP<string,ARRAY<int>> is handled in a
 * single pass. Each leaf becomes a ColumnDescriptor built from the caller's columnInfo, the field
 * name and the TypeMetadata returned by the ITypeResolver.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    internal class TypeNameParser
    {

        public static ParsedType Parse(string fieldName, string typeStr, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            ParsedType result = ParseType(fieldName, new TokenReader(typeStr), databaseName, columnInfo, typeResolver);
            return result;
        }

        private static ParsedType ParseType(string fieldName, TokenReader tokenList, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            string kind = tokenList.eg();
            ParsedType result;
            int nid;
            if (StringHelper.ct(kind, "MAP"))
            {
                result = CreateMapTransform(fieldName, tokenList, databaseName, columnInfo, typeResolver);
                // Only the three composite results receive kS(tokenList.eX()). The decimal,
                // varchar, char and plain branches return without it.
                result.kS(tokenList.eX());
            }
            else if (StringHelper.ct(kind, "STRUCT"))
            {
                result = CreateExportTransformer(fieldName, tokenList, databaseName, columnInfo, typeResolver);
                result.kS(tokenList.eX());
            }
            else if (StringHelper.ct(kind, "ARRAY"))
            {
                result = CreateArray(fieldName, tokenList, databaseName, columnInfo, typeResolver);
                result.kS(tokenList.eX());
            }
            else if (StringHelper.ct(kind, "decimal"))
            {
                result = CreatePrimitiveType(fieldName, tokenList, databaseName, columnInfo, typeResolver);
            }
            else if (StringHelper.ct(kind, "varchar"))
            {
                result = CreateVarchar(fieldName, tokenList, databaseName, columnInfo, typeResolver);
            }
            else if (StringHelper.ct(kind, "char"))
            {
                result = CreateChar(fieldName, tokenList, databaseName, columnInfo, typeResolver);
            }
            else
            {
                // Any other token is looked up with TypeCatalog.m and resolved with no length,
                // precision or scale, for example string in MAP<string,int>.
                nid = TypeCatalog.m(kind);
                TypeMetadata column = typeResolver.E(nid, null, null, null);
                // The four leaf builders pass the same ColumnDescriptor argument list and differ
                // only in the type id and the TypeMetadata values B, O and E, so a change to one
                // of these calls usually belongs in all four.
                result = ParsedType.Sk(fieldName, new ColumnDescriptor(0, columnInfo.y(), columnInfo.E(), columnInfo.K(), fieldName, nid, 0, column.B, column.O, column.E, false, true, false, true, false, false, false, databaseName, null, null));
            }
            return result;
        }

        private static ParsedType CreatePrimitiveType(string fieldName, TokenReader tokenList, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            // The calls follow the shape decimal(10,2). After the kind token, fX is given "(", ","
            // and ")" in turn, and eg supplies "10" as precisionStr and "2" as scaleStr, which go
            // in the third and fourth positions of E.
            tokenList.fX("(");
            string precisionStr = tokenList.eg();
            tokenList.fX(",");
            string scaleStr = tokenList.eg();
            tokenList.fX(")");
            int nanoDbType = TypeCatalog.m("decimal");
            TypeMetadata typeInfo = typeResolver.E(nanoDbType, null, precisionStr, scaleStr);
            ParsedType result = ParsedType.Sk(fieldName, new ColumnDescriptor(0, columnInfo.y(), columnInfo.E(), columnInfo.K(), fieldName, nanoDbType, 0, typeInfo.B, typeInfo.O, typeInfo.E, false, true, false, true, false, false, false, databaseName, null, null));
            return result;
        }

        private static ParsedType CreateVarchar(string fieldName, TokenReader tokenList, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            tokenList.fX("(");
            string lengthStr = tokenList.eg();
            tokenList.fX(")");
            int nanoDbType = TypeCatalog.m("varchar");
            // For varchar(20), the string "20" goes in the second, length position of E, with
            // precision and scale left null. The char builder below does the same with the char
            // type id.
            TypeMetadata typeInfo = typeResolver.E(nanoDbType, lengthStr, null, null);
            ParsedType result = ParsedType.Sk(fieldName, new ColumnDescriptor(0, columnInfo.y(), columnInfo.E(), columnInfo.K(), fieldName, nanoDbType, 0, typeInfo.B, typeInfo.O, typeInfo.E, false, true, false, true, false, false, false, databaseName, null, null));
            return result;
        }

        private static ParsedType CreateChar(string fieldName, TokenReader tokenList, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            tokenList.fX("(");
            string lengthStr = tokenList.eg();
            tokenList.fX(")");
            int nanoDbType = TypeCatalog.m("char");
            TypeMetadata typeInfo = typeResolver.E(nanoDbType, lengthStr, null, null);
            ParsedType result = ParsedType.Sk(fieldName, new ColumnDescriptor(0, columnInfo.y(), columnInfo.E(), columnInfo.K(), fieldName, nanoDbType, 0, typeInfo.B, typeInfo.O, typeInfo.E, false, true, false, true, false, false, false, databaseName, null, null));
            return result;
        }

        private static ParsedType CreateMapTransform(string fieldName, TokenReader tokenList, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            tokenList.fX("<");
            // The key and value types are parsed with an empty field name, and only the value is
            // named, by Sq with fieldName.
            ParsedType keyType = ParseType("", tokenList, databaseName, columnInfo, typeResolver);
            // A key for which kO() is false stops the parse with a HiveException before the comma
            // is reached.
            if (!keyType.kO())
            {
                throw new HiveException("", "The key type must be a primitive type in map.");
            }

            tokenList.fX(",");
            ParsedType valueType = ParsedType.Sq(fieldName, ParseType("", tokenList, databaseName, columnInfo, typeResolver));
            tokenList.fX(">");
            // The returned object is built only from fieldName and the value type. The key type is
            // used just for the check above.
            ParsedType result = valueType;
            return result;
        }

        private static ParsedType CreateExportTransformer(string fieldName, TokenReader tokenList, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            tokenList.fX("<");
            ParsedType result = ParsedType.kY(fieldName);
            while (true)
            {
                // Each attribute is read as a name, then ":", then a type. For
                // STRUCT<a:int,b:string> this gives a with int first, then b with string.
                string attrName = tokenList.eg();
                tokenList.fX(":");
                ParsedType type = ParseType(attrName, tokenList, databaseName, columnInfo, typeResolver);
                string next = tokenList.eg();
                // The attribute is added before the separator is checked, so the last one is kept
                // too.
                result.kd(type);
                // The loop continues only on ",". A null or any other token, such as the closing
                // ">", ends it, so that token is read here by eg rather than passed to fX.
                if (next == null || !next.Equals(","))
                {
                    break;
                }

            }

            return result;
        }

        private static ParsedType CreateArray(string fieldName, TokenReader tokenList, string databaseName, IColumnDescriptor columnInfo, ITypeResolver typeResolver)
        {
            tokenList.fX("<");
            // The element type has an empty name and is wrapped by V with fieldName and 0 before
            // the closing ">" is handed to fX.
            ParsedType elementType = ParseType("", tokenList, databaseName, columnInfo, typeResolver);
            ParsedType result = ParsedType.V(fieldName, elementType, 0);
            tokenList.fX(">");
            ParsedType result2 = result;
            return result2;
        }
    }
}
