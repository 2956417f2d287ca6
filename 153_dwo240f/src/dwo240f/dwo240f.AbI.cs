/*
 * Exposes schema names and schema text from an optional ISchemaDefinition through the gC base.
 * Both methods fall back when no definition is set: ListSchemas returns an empty gEA list, and
 * GetSchema returns null.
 */
using System.Data.Common;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Reflection.Emit;
using System.Security.Cryptography;

#region dwo240f

namespace dwo240f {
internal class SchemaSource : gC {
        private System.Data.CData.REST.ISchemaDefinition schemaDefinition;
public gEA<string> ListSchemas()
        {
            gEA<string> schemas;if(schemaDefinition == null){
                schemas = new gEA<string>();
            }else{ 
                // Throws InvalidCastException if the definition's list is not a gEA<string>.
                schemas = (gEA<string>)schemaDefinition.ListSchemas() ;
            }
            return schemas;
        }

public string GetSchema(string name)
{
    string schema;if(schemaDefinition == null){
        schema = null;
    }else{
        // Whatever the definition returns for the name, including null, is passed through
        // unchanged.
        schema = schemaDefinition.GetSchema(name);
    }
    return schema;
}

}

}

#endregion
