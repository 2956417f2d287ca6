/*
 * Presents each source table as one flat table whose columns are the leaves of its column types,
 * named by dotted paths. xk registers user types once, then flattens every column of every table
 * into Mo leaves stored per table. yp turns a table's leaves into columns, so xk must run first.
 * The FlattenArrays setting decides how many indexed copies a collection element gets.
 */
using System;


namespace fensato {
internal sealed class EIf:EId {
        private Cy typeMapper;
        private EIg typeParser;
        private OJM<String,Mo[]>columnsByTable=new OJM<String, Mo[]>();

        private FlattenOptions flattenOptions;

        public EIf(EUN source,Cy mapper,IO settings):base(source) {
            typeMapper=mapper;flattenOptions=FlattenOptions.Parse(settings);
        }

        public override void xk() {
            // last is the leaf count before the column is flattened, so last+1 is that column's
            // first leaf. Only columns whose type has no subtypes pass their kind on to it.
            if(this.typeParser==null) { this.typeParser=new EIg(this.y);UserType[]types=this.h.xN();for(int i=0;i<types.Length;i++) { UserType type=types[i];typeParser.bD(type); } }String[]tableNames=this.h.xJ(); for(int t=0;t<tableNames.Length;t++) { String table=tableNames[t];ColumnDefinition[]columns=this.h.yC(table);VJI<Mo>leaves=new VJI<Mo>();EEh<String>path=new EEh<String>();for(int c=0;c<columns.Length;c++) { ColumnDefinition column=columns[c];path.e(column.V);DataTypeDescriptor type=typeParser.b(column.a);int last=leaves.dH()-1;Flatten(EUN.V(column.a),type,path,leaves);if(type.e()==0) { leaves.AR(last+1).j=column.k; }path.e(); }columnsByTable.n(table,leaves.j(typeof(Mo))); }
        }

        private void Flatten(int typeCode,DataTypeDescriptor type,EEh<String>path,VJI<Mo>leaves) {
            // Type codes 32 and 34 with a positive Count repeat the element type Count times under
            // segments 0, 1, and so on. A type whose Q() is 0 becomes one leaf holding a copy of
            // the path, and any other type recurses into each named field. With FlattenArrays=2,
            // column tags yields tags.0 and tags.1.
            if((typeCode==32||typeCode==32||typeCode==34)&&flattenOptions.Count>0) { for(int i=0;i<flattenOptions.Count;i++) { path.e(String.Concat(i));Flatten(type.K(0),type.j(0),path,leaves);path.e(); } } else if(type.Q()==0) { Mo leaf=new Mo();leaf.V=typeCode;leaf.w=type.m();int depth=path.c();leaf.t=new String[depth];for(int i=0;i<depth;i++) { leaf.t[i]=path.c(i); }leaves.Add(leaf); } else { for(int i=0;i<type.e();i++) { String field=type.h(i);path.e(field);Flatten(type.K(i),type.j(i),path,leaves);path.e(); } }
        }

        private void AddColumns(AV columns,String table,Mo[]leaves) {
            // Uses the same sizing and kind rules as EIM's value columns, but names each column by
            // its dotted leaf path and adds no source-column properties. A skipped empty leaf
            // still uses up its ordinal.
            int offset=columns.K();for(int i=0;i<leaves.Length;i++) { String systemType=EIJ.w(leaves[i].V);int dataType=EIJ.P(leaves[i].V);if(leaves[i].V==14&&G.dge) { dataType=16; }bool isNullable=false;bool isKey=false;VTE size=typeMapper.Q(dataType,dataType==16?G.dfz:-1,-1,-1);int precision=size.x;int length=size.J;int scale=size.B;bool isReadOnly=false;bool isClustering=false;bool isCounter=false;if(EUN.B.Equals(leaves[i].j)) { isClustering=true; }if(!PP.xc("empty",leaves[i].w)) { if(EUN.o.Equals(leaves[i].w)) { isCounter=true; }if(dataType==7) { length=G.dga;precision=G.dga;scale=G.L; }VJI<String>properties=new VJI<String>();if(isClustering) { properties.Add(EUN.i);properties.Add(EUN.i); }if(isCounter) { properties.Add(EUN.S);properties.Add(EUN.S); }properties.Add("SystemDataType");properties.Add(systemType);String name=FlattenOptions.JoinPath(leaves[i].t);Vzb column=new Vzb(i+offset,this.U,this.y,table,name,dataType,-1,precision,length,scale,false,false,false,isNullable,isKey,isReadOnly,false,null,null,properties);columns.c(column); } }
        }

        public override OWC[]xM() {
            OWC[]tables=this.h.xt();
            return tables;
        }

        public override Vzb[]yp(String table) {
            // Tables that xk did not record return no columns.
            Vzb[]result;if(!columnsByTable.ContainsKey(table)) { result=new Vzb[0]; } else { Mo[]leaves=columnsByTable.m(table);AV columns=new AV();AddColumns(columns,table,leaves);result=columns.L(); }
            return result;
        }

        public override OWC[]xO() {
            OWC[]views=this.h.xW();
            return views;
        }

        internal sealed class Mo {
                public String[]t;
                public String w;
                public int V;
                public String j="regular";

                public Mo() {

                }
        }

        private sealed class FlattenOptions {
                public int Count=-1;
                public FlattenRule[]Rules;
                public static FlattenOptions Parse(IO settings) {
                    // A whole-integer value sets Count and returns, and any parse failure falls
                    // through to the rule format.
                    String value=settings.JJ("FlattenArrays");FlattenOptions options=new FlattenOptions();try {
                        options.Count=int.Parse(value);return options;} catch (Exception) {
					}
				
                    // Entries look like path=count, with the path split on dots. An entry without
                    // = leaves a null slot in Rules, and a non-numeric count throws. Count stays
                    // -1, so Flatten then expands no collection.
                    String[]entries=PP.Mr(value,',');options.Rules=new FlattenRule[entries.Length];for(int i=0;i<entries.Length;i++) {
                        FlattenRule rule=new FlattenRule();String[]parts=PP.Mr(entries[i],'=');if(parts.Length<2) continue;rule.Count=int.Parse(parts[1]);try {
						rule.Path=PP.Mg(parts[0],'.');
					} catch (rr error) {
						throw new Exception(null,error);
					}
				
                        options.Rules[i]=rule;
			}
                    return options;
                }

                public static String JoinPath(String[]parts) {
                    // Joins segments with dots, so {addr, zip} gives addr.zip.
                    EEU builder=new EEU();String[]items=parts;for(int i=0;i<items.Length;i++) { String part=items[i];if(builder.K()>0) { builder.GC('.'); }builder.GC(part); }String result=builder.ToString();
                    return result;
                }
        }

        private sealed class FlattenRule {
                        public Object[]Path;
			public int Count=-1;
        }
}
}
