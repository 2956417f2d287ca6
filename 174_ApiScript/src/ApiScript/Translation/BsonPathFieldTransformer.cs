/*
 * When bfj is ProjectionMode.BsonPath, replaces a ColumnReference with a new reference built from
 * its definition's other:bsonpath property. The definition is looked up through the Cursor given
 * to the constructor. In any other mode, and for fields that are not column references, the field
 * is returned unchanged.
 */
namespace ApiScript.Translation {
   internal sealed class BsonPathFieldTransformer : RequestBuilder {
         private readonly Cursor mapping;
         public BsonPathFieldTransformer(Cursor mapping) {
               this.mapping = mapping;
         }
         protected override Document RewriteFieldNode(Document field) {
               if (bfj != ProjectionMode.BsonPath) {
                     return field;
               }
               if (field is ColumnReference) {
                     ColumnDefinition definition = null;
                     // A ServerVersionException from the lookup is swallowed and treated like a
                     // missing definition, which leaves the field unchanged.
                     try {
                           definition = this.mapping.n(field.K());
                     } catch (ServerVersionException) {
                     }
                     if (definition == null) {
                           return field;
                     }
                     if (definition.Wx("other:bsonpath") != null) {
                           // The new reference keeps the original RN() source and n() alias, and
                           // the definition is passed to o() inside a ValueWrapper.
                           Document rewritten = new ColumnReference(field.RN(), definition.Wx("other:bsonpath"), field.n());
                           rewritten.o(new ValueWrapper(definition));
                           return rewritten;
                     }
               }
               return field;
         }
   }
}
