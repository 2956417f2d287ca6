/*
 * Shared state and helpers for operations that write BSON through a sink. WriteIdQuery turns a
 * comparison on _id into a "q" element in the writer field. The public members expose the
 * ordinals, exceptions and count kept in protected fields, and Reset clears the count and the
 * writer between uses.
 */
using System;

namespace ApiScript.Translation {
    internal abstract class OperationBase2 : IBsonWriteSink {
        protected internal BsonWriter writer;
        protected internal readonly DatabaseSession session;
        protected internal readonly ConnectionSettings settings;
        protected internal readonly MongoConnection connection;
        protected internal string collectionName;
        protected internal QueryShape shape;
        protected internal int[] ordinals;
        protected internal Exception[] exceptions;
        protected internal int count = 0;

        /// <summary>
        /// connection must not be null, since GetSettings is called on it during construction.
        /// </summary>
        protected internal OperationBase2(DatabaseSession session, MongoConnection connection) {
            this.session = session;
            settings = connection.GetSettings();
            this.connection = connection;
        }

        /// <summary>
        /// Accepts only a binary expression with a ColumnReference named _id on one side and a
        /// LiteralExpression on the other, in either order, e.g. _id = 5 or 5 = _id; anything else,
        /// such as name = 5, throws "not supported". Output goes into the writer field, so that
        /// field must be set first.
        /// </summary>
        protected internal void WriteIdQuery(FindRequest request, ParameterList parameters) {
            Expression2 condition = request.RR();
            if (!(condition is BinaryExpression)) {
                string message = "The query '{0}' is not supported.";
                object[] args = new object[1];
                args[0] = request.ToString();
                throw ErrorMessages.CreateException(null, message, args);
            }
            BinaryExpression comparison = (BinaryExpression) request.RR();
            LiteralExpression idValue = null;
            ColumnReference idColumn = null;
            if (comparison.U() is ColumnReference && StringHelper.SY("_id", comparison.L()) && comparison.j() is LiteralExpression) {
                idColumn = (ColumnReference) comparison.U();
                idValue = (LiteralExpression) comparison.j();
            } else if (comparison.j() is ColumnReference && StringHelper.SY("_id", comparison.r()) && comparison.U() is LiteralExpression) {
                idColumn = (ColumnReference) comparison.j();
                idValue = (LiteralExpression) comparison.U();
            } else {
                string message = "The query '{0}' is not supported.";
                object[] args = new object[1];
                args[0] = request.ToString();
                throw ErrorMessages.CreateException(null, message, args);
            }
            writer.BeginSimpleElement("q", 3);
            int fieldType = FilterTranslator.ResolveFieldType(session, collectionName, request.RF().E(), "_id", idColumn.b().X().Q());
            // When RJ() is true the literal's own value is written. Otherwise the literal is
            // matched by j() to an entry in parameters, and that entry's value is written as a
            // string. TypedValue.b() is used when parameters is null, when no entry matches or
            // when the entry's value is null.
            if (idValue.RJ()) {
                FilterTranslator.WriteCondition("_id", ExpressionOperator.Equal, idValue, fieldType, writer, settings);
            } else {
                TypedValue value = TypedValue.b();
                if (parameters != null) {
                    ParameterEntry parameter = CursorFactory2.b(parameters, idValue.j());
                    if (parameter != null && parameter.o() != null) {
                        value = new TypedValue(ValueKind.String, parameter.o().ToString());
                    }
                }
                FilterTranslator.WriteSimpleCondition("_id", value, fieldType, false, writer);
            }
            writer.EndElement();
        }

        /// <summary>
        /// The code is ignored: a failure reported to the sink becomes a plain Exception that
        /// carries only the message.
        /// </summary>
        public void Fail(int code, string message) {
            throw new Exception(message);
        }

        /// <summary>
        /// Reads the array directly, so an index outside it throws IndexOutOfRangeException and a
        /// null array throws NullReferenceException.
        /// </summary>
        public int GetOrdinal(int index) {
            int ordinal = ordinals[index];
            return ordinal;
        }

        public Exception GetException(int index) {
            Exception exception = exceptions[index];
            return exception;
        }

        public int GetCount() {
            int result = count;
            return result;
        }

        public void Noop(string name, string value) {
        }

        public void Reset() {
            count = 0;
            writer = null;
        }
    }
}
