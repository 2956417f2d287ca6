/*
 * A Connection that answers both its name list and name translation with its own
 * MongoSqlTranslator, created with each provider, so providers share no translator state.
 */
using System;
using System.Collections.Concurrent;

namespace App.CertificateSelection {
    internal class DelegatingSchemaProvider : Connection {
        public override ResultList<String> GetNameList() {
            ResultList<String> names = this.translator.GetColumnNames();
            return names;
        }

        public override String TranslateName(String name, ParseContext parseContext) {
            String translated = this.translator.TranslateCommand(name, parseContext);
            return translated;
        }
        private MongoSqlTranslator translator = new MongoSqlTranslator();
    }
}
