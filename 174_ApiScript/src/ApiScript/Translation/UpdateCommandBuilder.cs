/*
 * Collects update statements into one update command and runs it. The first WriteUpdateWithOptions
 * call opens the document with the collection name and an updates array. Each call appends one
 * entry keyed by t, holding the query, a $set, multi and upsert. Execute closes the array and
 * document and sends the command, so it needs at least one earlier write. Its result array has one
 * slot per appended entry.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class UpdateCommandBuilder : OperationBase2, IUpdateWriter
    {
        #region 构造函数

        public UpdateCommandBuilder(DatabaseSession c, MongoConnection d) : base(c, d)
        {
        }

        #endregion

        public void WriteUpdate(ExecutionRequest c, CacheEntry d)
        {
            WriteUpdateWithOptions(c, d, null);
        }

        public void WriteUpdateWithOptions(ExecutionRequest c, CacheEntry d, ParameterList e)
        {
            // h, the resolved database name, is fixed by the first call and used later by Execute.
            if (writer == null)
            {
                h = SharedHelpers.ResolveName(d.nn().RF(), W);
                writer = new BsonWriter(null);
                writer.BeginDocument();
                writer.BeginSimpleElement("update", 2);
                writer.SetValue(d.nn().RF().E());
                writer.EndElement();
                writer.BeginSimpleElement("updates", 4);
                d.nn().Fa(new CollectionResolver(o, W.Database, d.nn().c()));
            }
            writer.BeginSimpleElement("" + t, 3);
            WriteIdQuery(d.nn(), e);
            writer.BeginSimpleElement("u", 3);
            writer.BeginSimpleElement("$set", 3);
            foreach (var s in d.nn().RW().P())
            {
                // Each field's code comes from the session's column definitions, with
                // s.b().X().Q() as the fallback.
                var fieldType = FilterTranslator.ResolveFieldType(o, h, d.nn().RF().E(), s.K(), s.b().X().Q());
                var value = (TypedValue)null;
                if (s.RM().RJ())
                {
                    value = s.RM().Rq();
                }
                else
                {
                    // Parameter values arrive as string TypedValues, so FormatValue converts them
                    // according to the field's code. A field with neither a literal nor a non-null
                    // parameter is left out of $set.
                    if (e != null)
                    {
                        var parameter = CursorFactory2.b(e, ((LiteralExpression)s.RM()).j());
                        if (parameter != null && parameter.o() != null)
                        {
                            value = new TypedValue(ValueKind.String, parameter.o().ToString());
                        }
                    }
                }
                if (value == null)
                {
                    continue;
                }
                FilterTranslator.WriteSimpleCondition(s.K(), value, fieldType, false, writer);
            }
            writer.EndElement();
            writer.EndElement();
            // multi and upsert are written as code 8, from the text form of W.MultiUpdate and
            // W.Upsert.
            writer.BeginSimpleElement("multi", 8);
            writer.SetValue("" + W.MultiUpdate);
            writer.EndElement();
            writer.BeginSimpleElement("upsert", 8);
            writer.SetValue("" + W.Upsert);
            writer.EndElement();
            writer.EndElement();
            ++t;
        }

        public int[] Execute()
        {
            try
            {
                eiu.G(h);
            }
            catch (ServerVersionException)
            {
                // A ServerVersionException from eiu.G(h) is reported as the database not existing.
                throw ErrorMessages.CreateException("executeQuery", "The database '{0}' doesn't exist.", new object[] { h });
            }
            writer.EndElement();
            writer.EndDocument();
            var request = new FindRequest2(h, ProtocolConstants.CommandCollection, W.SlaveOk);
            // The command is sent as the Projection of a find on
            // ProtocolConstants.CommandCollection, with LimitValue -1 and an empty sort. A single
            // MoveNext fetches the reply before Close.
            request.LimitValue = -1;
            request.Projection = writer;
            request.Sort = new byte[0];
            var factory = new PooledCursorFactory(W, ResultFields);
            var fetcher = new CursorFetcher(eiu, request, factory);
            fetcher.MoveNext();
            fetcher.Close();
            B = new int[t];
            eiv = new Exception[this.t];
            ResultInfoWriter.WriteBatchErrors(B, eiv, null);
            return B;
        }

        static readonly FieldPathNode ResultFields = FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields);
    }
}
