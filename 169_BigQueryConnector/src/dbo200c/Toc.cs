/*
 * Turns Avro schema JSON text into the ToB schema tree that the binary reader walks. E runs the
 * text through one THT parser held by this instance and then converts the resulting Toq node tree
 * recursively. Object nodes are dispatched on their type label to the record, map, array, fixed or
 * enum builders, JSON arrays become unions, and any other node is resolved by name through ToB.Ys.
 * Record fields also pick up a default, an order, aliases and a logical type, which the reader
 * later passes on with each decoded value.
 */
using System;
using dbo6;

namespace dbo200c
{

    /// <summary>
    /// creates an AvroSchema based on an input schema definition
    /// </summary>
    internal sealed class Toc
    {

        public ToB E(string schemaText)
        {
            _parser.n(schemaText);
            // v yields the root node that n just built, and that node is converted here.
            var root = ToSchema(_parser.v());
            return root;
        }

        /// <summary>
        /// convert a parsed schema node to AvroSchema
        /// </summary>
        private ToB ToSchema(Toq rootNode)
        {
            ToB root;

            // An object node must carry a type entry; its CP text picks the builder.
            if (rootNode.CG() == THN.Object)
            {
                var container = (Tom)rootNode;
                var type = container.H("type");
                string typeLabel = type.CP();
                // Type labels are compared with ToB constants. A label that matches none of them
                // falls through to ToB.Ys.
                if (ToB.x.Equals(typeLabel))
                {
                    root = ParseRecord(container);
                }
                else if (ToB.u.Equals(typeLabel))
                {
                    root = ParseMap(container);
                }
                else if (ToB.I.Equals(typeLabel))
                {
                    root = ParseArray(container);
                }
                else if (ToB.v.Equals(typeLabel))
                {
                    root = ParseFixed(container);
                }
                else if (ToB.S.Equals(typeLabel))
                {
                    root = ParseEnum(container);
                }
                else
                {
                    root = ToB.Ys(typeLabel);
                }

            }
            else if (rootNode.CG() == THN.Array)
            {
                // A JSON array in type position is a union, and its branches keep document order.
                // That order matters because ToH selects a branch by its index.
                var unionNode = (THf)rootNode;
                var root2 = new ToA();
                for (int i = 0; i < unionNode.F(); i++)
                {
                    root2.G.Add(ToSchema(unionNode.r(i)));
                }
                root = root2;
            }
            else
            {
                root = ParsePrimitive(rootNode);
            }
            return root;
        }

        /// <summary>
        /// Convert Fixed node to AvroSchema
        /// </summary>
        private ToB ParseFixed(Tom container)
        {
            Toq name = container.H("name");
            Toq size = container.H("size");
            // name and size are required. size goes through int.Parse, so non-numeric text throws
            // FormatException.
            var result = new Tov(name.CP(), int.Parse(size.CP()));

            var ns = container.H("namespace");
            if (ns != null)
            {
                result.s = ns.CP();
            }
            var aliases = container.H("aliases");
            if (aliases != null)
            {
                var avroAliases = (THf)aliases;
                for (int i = 0; i < avroAliases.F(); i++)
                {
                    var alias = avroAliases.r(i);
                    result.c.Add(alias.CP());
                }
            }
            return result;
        }


        /// <summary>
        /// Convert enum node to AvroSchema
        /// </summary>
        private ToB ParseEnum(Tom container)
        {
            Toq name = container.H("name");
            var result = new Tou(name.CP());

            // Despite its name, options holds the namespace entry.
            var options = container.H("namespace");

            if (options != null)
            {
                result.N = options.CP();
            }

            var aliases = container.H("aliases");
            if (aliases != null)
            {
                var avroAliases = (THf)aliases;
                for (int i = 0; i < avroAliases.F(); i++)
                {
                    var alias = avroAliases.r(i);
                    result.v.Add(alias.CP());
                }
            }

            var doc = container.H("doc");
            if (doc != null)
            {
                result.f = doc.CP();
            }

            // Symbols keep document order, which ReadEnum relies on when mapping a decoded index
            // to a symbol.
            var symbols = (THf)container.H("symbols");
            for (int i = 0; i < symbols.F(); i++)
            {
                result.Y.Add(symbols.r(i).CP());
            }
            var value = container.H("default");
            if (value != null)
            {
                result.T = value.CP();
            }
            return result;
        }

        /// <summary>
        /// Convert map item to AvroSchema
        /// </summary>
        private ToB ParseMap(Tom container)
        {
            // Only the values schema is taken, since Avro map keys are always strings.
            ToB result = new ToS(ToSchema(container.H("values")));
            return result;
        }

        /// <summary>
        /// Convert Record item to AvroSchema
        /// </summary>
        private ToB ParseRecord(Tom container)
        {
            Toq name = container.H("name");
            var result = new ToP(name.CP());

            var ns = container.H("namespace");
            if (ns != null)
            {
                result.N = ns.CP();
            }

            var doc = container.H("doc");
            if (doc != null)
            {
                result.f = doc.CP();
            }

            // aliases is optional and stays null when the entry is absent, which skips the loop.
            var aliases = (THf)container.H("aliases");
            if (aliases != null)
            {
                for (int i = 0; i < aliases.F(); i++)
                {
                    var alias = aliases.r(i);
                    result.efe.Add(alias.CP());
                }
            }

            // Fields are added in document order, and ReadRecord decodes them in that same order.
            var fields = (THf)container.H("fields");
            for (int i = 0; i < fields.F(); i++)
            {
                result.eff.Add(ParseField(fields.r(i)));
            }
            return result;
        }


        /// <summary>
        /// Convert array node to AvroSchema
        /// </summary>
        private ToB ParseArray(Tom container)
        {
            Toq item = container.H("items");
            ToB result = new ToI(ToSchema(item));
            return result;
        }

        private void SetLogicalType(Tox field, Toq fieldDef)
        {
            // Only object nodes can carry a logicalType entry. A bare name such as "int" leaves
            // efh untouched.
            if (fieldDef.CG() != THN.Object)
            {
                return;
            }
            var container = (Tom)fieldDef;
            Toq logicalType = container.H("logicalType");
            if (logicalType != null)
            {
                if (ToB.w.Equals(logicalType.CP()))
                {
                    field.efh = Tok.Decimal;
                    // For decimal, precision is required and parsed with int.Parse, while scale
                    // falls back to 0 when absent.
                    field.efi = int.Parse(container.H("precision").CP());
                    Toq scale = container.H("scale");
                    field.Y = scale != null ? int.Parse(scale.CP()) : 0;
                }
                else if (ToB.J.Equals(logicalType.CP()))
                {
                    field.efh = Tok.Uuid;
                }
                else if (ToB.e.Equals(logicalType.CP()))
                {
                    field.efh = Tok.Date;
                }
                else if (ToB.Y.Equals(logicalType.CP()))
                {
                    field.efh = Tok.TimeMillis;
                }
                else if (ToB.g.Equals(logicalType.CP()))
                {
                    field.efh = Tok.TimeMicros;
                }
                else if (ToB.o.Equals(logicalType.CP()))
                {
                    field.efh = Tok.TimestampMillis;
                }
                else if (ToB.L.Equals(logicalType.CP()))
                {
                    field.efh = Tok.TimestampMicros;
                }
                else if (ToB.H.Equals(logicalType.CP()))
                {
                    field.efh = Tok.LocalTimestampMicros;
                }
                else if (ToB.c.Equals(logicalType.CP()))
                {
                    field.efh = Tok.LocalTimestampMillis;
                }
                else if (ToB.q.Equals(logicalType.CP()))
                {
                    field.efh = Tok.Duration;
                }
            }
        }

        /// <summary>
        /// Convert field node to AvroSchema
        /// </summary>
        private Tox ParseField(Toq fieldDef)
        {
            var container = (Tom)fieldDef;
            Toq name = container.H("name");
            var field = new Tox(name.CP());

            var doc = container.H("doc");
            if (doc != null)
            {
                field.N = doc.CP();
            }
            Toq type = container.H("type");
            field.v = ToSchema(type);
            // For a union, the logical type is taken only from a two-branch union whose first
            // branch is "null", read from the second branch. Other unions get none.
            if (type.CG() == THN.Array)
            {
                var sqlserverType = (THf)type;
                if (sqlserverType.F() == 2 && "null".Equals(sqlserverType.r(0).CP()))
                {
                    SetLogicalType(field, sqlserverType.r(1));
                }
            }
            else
            {
                SetLogicalType(field, type);
            }

            var value = container.H("default");
            if (value != null)
            {
                // The default is stored as the node's CP text, and ToH reports it whenever a read
                // for this field yields null.
                field.efg = value.CP();
            }
            var order = container.H("order");
            if (order != null)
            {
                field.f = order.CP();
            }

            var aliases = container.H("aliases");
            if (aliases != null)
            {
                var avroAliases = (THf)aliases;
                for (int i = 0; i < avroAliases.F(); i++)
                {
                    var alias = avroAliases.r(i);
                    field.c.Add(alias.CP());
                }
            }
            return field;
        }

        /// <summary>
        /// Convert primitive item to AvroSchema
        /// </summary>
        private ToB ParsePrimitive(Toq item)
        {
            // The node's text, such as "string" or "long", is handed to ToB.Ys for resolution.
            ToB result = ToB.Ys(item.CP());
            return result;
        }

        private THT _parser = new THT();

    }
}
