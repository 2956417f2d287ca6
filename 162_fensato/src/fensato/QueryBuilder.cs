/*
 * Base for builders that fill query and mapping from a statement and settings. The With methods
 * must run before Build, as CollectionQueryBuilder.Build reads both fields; GetQuery and
 * GetMapping give its output afterwards.
 */
using fensato;

namespace fensato {
    internal abstract class QueryBuilder {
        protected internal VTh statement;
        protected internal EUy settings;
        protected internal ColumnMapping mapping;
        public abstract void Build();
        public QueryBuilder WithStatement(VTh statement) {
            this.statement = statement;
            return this;
        }
        public QueryBuilder WithSettings(EUy settings) {
            this.settings = settings;
            return this;
        }
        public ColumnMapping GetMapping() {
            return mapping;
        }
        public string GetQuery() {
            return query.ToString();
        }
        protected internal EEU query = new EEU();
        protected QueryBuilder() {
        }
    }
}
