/*
 * Maps column types to integer codes and names through three static lookups, and declares
 * ColumnDescriptor as a plain holder of column metadata. ToColumnTypeCode works from a TypeCode
 * value and ParseTypeCode from a type name, and for every type in both lists they give the same
 * code. Both fall back to 16. ToTypeName turns a TypeCode into an upper-case name, falling back to
 * VARCHAR for complex, null, interval and unlisted types.
 */
namespace DataProviders {
    class TypeCodeMapper {
        public static int ToColumnTypeCode(TypeCode type) {
            switch (type) {
                case TypeCode.Type_String_Type:
                case TypeCode.Type_Varchar_Type:
                case TypeCode.Type_Char_Type:
                    // String, varchar and char all share 16, so the code alone cannot tell them
                    // apart; ToTypeName still can.
                    return 16;
                case TypeCode.Type_Bool_Type:
                    return 3;
                case TypeCode.Type_TinyInt_Type:
                    return 14;
                case TypeCode.Type_SmallInt_Type:
                    return 10;
                case TypeCode.Type_Int_Type:
                    return 11;
                case TypeCode.Type_BigInt_Type:
                    return 12;
                case TypeCode.Type_Float_Type:
                    return 15;
                case TypeCode.Type_Double_Type:
                    return 8;
                case TypeCode.Type_Timestamp_Type:
                    return 6;
                case TypeCode.Type_Binary_Type:
                    return 1;
                case TypeCode.Type_Decimal_Type:
                    return 7;
                case TypeCode.Type_Date_Type:
                    return 5;
                case TypeCode.Type_Array_Type:
                case TypeCode.Type_Map_Type:
                case TypeCode.Type_Struct_Type:
                case TypeCode.Type_Union_Type:
                case TypeCode.Type_User_Defined_Type:
                case TypeCode.Type_Null_Type:
                case TypeCode.Type_Intvl_Year_Month:
                case TypeCode.Type_Intvl_Day_Time:
                    // Complex, null and interval types get the same 16 as strings, as does any
                    // value outside the listed cases.
                    return 16;
                default:
                    return 16;
            }
        }

        public static int ParseTypeCode(string typeName) {
            // ToLower runs first, so any casing matches. A null typeName throws
            // NullReferenceException here.
            string typeAttrLowerCase = typeName.ToLower();
            // Only whole names match. Example: "BigInt" becomes "bigint" and returns 12, but
            // "decimal(10,2)" or "varchar" match nothing and fall through to 16.
            if (typeAttrLowerCase.CompareTo("boolean") == 0) {
                return 3;
            } else if (typeAttrLowerCase.CompareTo("tinyint") == 0) {
                return 14;
            } else if (typeAttrLowerCase.CompareTo("smallint") == 0) {
                return 10;
            } else if (typeAttrLowerCase.CompareTo("int") == 0) {
                return 11;
            } else if (typeAttrLowerCase.CompareTo("bigint") == 0) {
                return 12;
            } else if (typeAttrLowerCase.CompareTo("float") == 0) {
                return 15;
            } else if (typeAttrLowerCase.CompareTo("double") == 0) {
                return 8;
            } else if (typeAttrLowerCase.CompareTo("string") == 0) {
                return 16;
            } else if (typeAttrLowerCase.CompareTo("timestamp") == 0) {
                return 6;
            } else if (typeAttrLowerCase.CompareTo("binary") == 0) {
                return 1;
            } else if (typeAttrLowerCase.CompareTo("decimal") == 0) {
                return 7;
            } else if (typeAttrLowerCase.CompareTo("date") == 0) {
                return 5;
            } else if (typeAttrLowerCase.CompareTo("char") == 0) {
                // char is listed but returns the same 16 as the fallback.
                return 16;
            } else {
                return 16;
            }
        }

        public static string ToTypeName(TypeCode type) {
            switch (type) {
                case TypeCode.Type_String_Type:
                    return "STRING";
                case TypeCode.Type_Varchar_Type:
                    return "VARCHAR";
                case TypeCode.Type_Char_Type:
                    return "CHAR";
                case TypeCode.Type_Bool_Type:
                    return "BOOLEAN";
                case TypeCode.Type_TinyInt_Type:
                    return "TINYINT";
                case TypeCode.Type_SmallInt_Type:
                    return "SMALLINT";
                case TypeCode.Type_Int_Type:
                    return "INT";
                case TypeCode.Type_BigInt_Type:
                    return "BIGINT";
                case TypeCode.Type_Float_Type:
                    return "FLOAT";
                case TypeCode.Type_Double_Type:
                    return "DOUBLE";
                case TypeCode.Type_Timestamp_Type:
                    return "TIMESTAMP";
                case TypeCode.Type_Binary_Type:
                    return "BINARY";
                case TypeCode.Type_Decimal_Type:
                    return "DECIMAL";
                case TypeCode.Type_Date_Type:
                    return "DATE";
                case TypeCode.Type_Array_Type:
                case TypeCode.Type_Map_Type:
                case TypeCode.Type_Struct_Type:
                case TypeCode.Type_Union_Type:
                case TypeCode.Type_User_Defined_Type:
                case TypeCode.Type_Null_Type:
                case TypeCode.Type_Intvl_Year_Month:
                case TypeCode.Type_Intvl_Day_Time:
                    // These types are named VARCHAR, so passing that name back to ParseTypeCode
                    // gives 16, the same code ToColumnTypeCode gives them.
                    return "VARCHAR";
                default:
                    return "VARCHAR";
            }
        }

    }

    /// <summary>
    /// Simple columns metadata representation. 
    /// </summary>
    class ColumnDescriptor {
        /// <summary>
        /// Public fields with no validation; every string field starts as null.
        /// </summary>
        public string name, typeName, schema, catalog, description, defaultValue;
        public int position;
        public HeaderMap qualifiers;

        public ColumnDescriptor() {
            // Sets position to 0, the value an int field already has by default.
            this.position = 0;
        }
    }

}
