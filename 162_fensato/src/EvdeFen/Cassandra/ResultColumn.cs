/*
 * Holds one result column's catalog, schema, name, label, type and Hnz source as read-only fields
 * set once by the constructor. The column metadata builders read it through GetName, GetSchema and
 * GetDataType, and each getter returns its field as it is.
 */
using System;

namespace EvdeFen.Cassandra
{
    internal sealed class ResultColumn
    {
        public readonly string Catalog;

        public readonly string Schema;

        public readonly string Name;

        public readonly string Label;

        public readonly int Type;

        public readonly Hnz Source;

        /// <summary>
        /// In the argument list type comes before label, unlike the order of the fields.
        /// </summary>
        public ResultColumn(string catalog, string schema, string name, int type, string label, Hnz source)
        {
            this.Catalog = catalog;
            this.Schema = schema;
            this.Name = name;
            this.Type = type;
            this.Label = label;
            this.Source = source;
        }

        public string GetSchema()
        {
            string result = this.Schema;
            return result;
        }

        public string GetName()
        {
            string result = this.Name;
            return result;
        }

        public int GetDataType()
        {
            int result = this.Type;
            return result;
        }

        public Hnz GetSource()
        {
            Hnz result = this.Source;
            return result;
        }
    }
}
