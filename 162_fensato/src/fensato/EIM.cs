/*
 * Presents the source relationally by turning each list, set, map or tuple column into a child
 * table. xk registers the source's user types once, then fills tables with each top-level MW
 * followed by its child MWs. xM and yp read only that list, so xk must run before them. Child
 * tables carry properties naming the source collection and each path segment. Their columns are
 * parent keys, an _index column and the element values.
 */
using System;


namespace fensato {
internal sealed class EIM:EId {
        private EIg typeParser;
        public static VJI<String>F;
        public static VJI<String>p;
        public static VJI<String>M;
        public static VJI<String>l;

        public EIM(EUN source,Cy mapper):base(source) {
            this.typeMapper=mapper;
        }

        public override void xk() {
            // The parser is created only on the first call, and user types are registered before
            // AddTable parses any column type.
            if(this.typeParser==null) { this.typeParser=new EIg(this.y);UserType[]types=base.h.xN();for(int i=0;i<types.Length;i++) { UserType type=types[i];this.typeParser.bD(type); } }LoadTables(tables);
        }

        public override OWC[]xM() {
            VJf result=new VJf();for(int i=0;i<tables.dH();i++) { MW table=tables.AR(i);result.c(CreateTableInfo(table)); }OWC[]infos=result.D();
            return infos;
        }
        static EIM() {
            // Base property lists for each child-table shape, chosen in CreateTableInfo: p for one
            // unnamed value, M for two unnamed values, l for tuples and F for rows of named
            // fields.
            F=new VJI<String>();p=new VJI<String>();M=new VJI<String>();l=new VJI<String>();F.Add("____INTERNAL_TYPE");F.Add("____RELATIONAL_DATAMODEL_ARRAY");p.Add("____INTERNAL_TYPE");p.Add("____RELATIONAL_DATAMODEL_ARRAY_OF_PRIMITIVE_ARRAY");M.Add("____INTERNAL_TYPE");M.Add("____RELATIONAL_DATAMODEL_MAP");l.Add("____INTERNAL_TYPE");l.Add("____RELATIONAL_DATAMODEL_TUPLE");
        }
        /// <summary>
        /// Each top-level table (one path segment) is followed by its child tables, in the order
        /// AddTable adds them.
        /// </summary>
        private VJI<MW>tables=new VJI<MW>();

        private void LoadTables(VJI<MW>list) {
            String[]names=base.h.xJ();for(int i=0;i<names.Length;i++) { String name=names[i];AddTable(name,list); }
        }

        private void AddTable(String name,VJI<MW>list) {
            // Each column name is pushed onto path so AddNestedTables sees {table, column}, and it
            // is popped afterwards.
            ColumnDefinition[]columns=base.h.yC(name);MW table=new MW();table.e=new String[1] { name };table.s=new MU[columns.Length];for(int i=0;i<columns.Length;i++) { MU column=new MU(columns[i].V,EUN.V(columns[i].a),columns[i].a,columns[i].k);table.s[i]=column; }list.Add(table);EEh<String>path=new EEh<String>();path.e(name);for(int i=0;i<columns.Length;i++) { ColumnDefinition column=columns[i];DataTypeDescriptor type=this.typeParser.b(column.a);path.e(column.V);AddNestedTables(type,path,list);path.e(); }
        }

        private void AddNestedTables(DataTypeDescriptor type,EEh<String>path,VJI<MW>list) {
            // Only one level is examined, and element types are never searched for further
            // nesting. The root is the last one-segment table whose name equals path[0], which
            // AddTable has already added, and its Y() columns become W. A map gets two unnamed
            // columns, and a tuple gets columns named 0, 1, and so on. A list or set gets one
            // unnamed column for a listed element code, or the element's fields for code 0. Any
            // other element code adds no table.
            if(type.e()>0) { bool isCollection="list".Equals(type.m())||"set".Equals(type.m())||"map".Equals(type.m());bool isTuple="tuple".Equals(type.m());if(isCollection||isTuple) { MW table=new MW(type.m());int depth=path.c();table.e=new String[depth];for(int i=0;i<depth;i++) { table.e[i]=path.c(i); }MW root=null;for(int i=0;i<list.dH();i++) { MW candidate=list.AR(i);if(candidate.j()) { if(candidate.e[0].Equals(path.c(0))) { root=candidate; } } }table.W=root.Y();if("map".Equals(type.m())) { table.s=new MU[2] { new MU(null,type.K(0),type.j(0).m(),"regular"),new MU(null,type.K(1),type.j(1).m(),"regular") };list.Add(table); } else if("tuple".Equals(type.m())) { table.s=new MU[type.e()];for(int i=0;i<type.e();i++) { table.s[i]=new MU(String.Concat(i),type.K(i),type.j(i).m(),"regular"); }list.Add(table); } else { DataTypeDescriptor element=type.j(0);int code=type.K(0);if(code==1||code==2||code==3||code==4||code==5||code==17||code==6||code==7||code==8||code==16||code==9||code==19||code==13||code==18||code==11||code==15||code==20||code==12||code==14) { table.s=new MU[1];table.s[0]=new MU(null,type.K(0),type.j(0).m(),"regular");list.Add(table); } else if(code==0) { int count=element.e();table.s=new MU[count];for(int i=0;i<count;i++) { MU field=new MU(element.h(i),element.K(i),element.j(i).m(),"regular");table.s[i]=field; }list.Add(table); } } } }
        }

        public override Vzb[]yp(String name) {
            // Tables are matched on their name joined with G.lO, and the first match wins.
            MW found=null;for(int i=0;i<tables.dH();i++) { MW table=tables.AR(i);if(PP.xc(table.L(G.lO),name)) { found=table;break; } }
            // Top-level tables return the source's own columns, while child tables get synthesized
            // ones.
            Vzb[]columns;if(found==null) { columns=new Vzb[0]; } else if(found.j()) { columns=base.h.yv(name); } else { columns=this.BuildColumns(found); }
            return columns;
        }

        public override OWC[]xO() {
            OWC[]views=base.h.xW();
            return views;
        }

        private OWC CreateTableInfo(MW table) {
            // A child table's properties are the shape list, then ____SOURCE_COLLECTION_NAME with
            // the first segment, then one ____RELATIONAL_DATAMODEL_PATH_OF_ARRAY__#n pair per
            // later segment. For {orders, items} that adds #0 paired with items. Tuple columns are
            // named, so they reach the tuple test.
            if(!(table.e.Length==1)) { VJI<String>properties=new VJI<String>();if(table.s.Length==1&&table.s[0].l==null) { properties.L(p); } else if(table.s.Length==2&&table.s[0].l==null&&table.s[1].l==null) { properties.L(M); } else if("tuple".Equals(table.dhb)) { properties.L(l); } else { properties.L(F); }properties.Add("____SOURCE_COLLECTION_NAME");properties.Add(table.e[0]);for(int i=1;i<table.e.Length;i++) { properties.Add(String.Concat("____RELATIONAL_DATAMODEL_PATH_OF_ARRAY__#",(i-1)));properties.Add(table.e[i]); }OWC nested=new OWC(base.U,this.y,PP.MV(G.lO,table.e),"TABLE",null,null,false,properties);return nested; } else { OWC plain=new OWC(base.U,this.y,table.e[0],"TABLE",null,null,false,EIC.n);return plain; }
        }

        private void AddParentKeyColumns(AV columns,String tableName,MU[]keys) {
            // Parent keys take ordinals from 0 and are named P_ plus the source name. Type code 7
            // takes length and precision from G.dga and scale from G.L.
            for(int i=0;i<keys.Length;i++) { String systemType=EIJ.w(keys[i].G);int dataType=EIJ.P(keys[i].G);bool isNullable=false;bool isKey=true;VTE size=this.typeMapper.Q(dataType,dataType==16?G.dfz:-1,-1,-1);int precision=size.x;int length=size.J;int scale=size.B;bool isReadOnly=true;if(dataType==7) { length=G.dga;precision=G.dga;scale=G.L; }VJI<String>properties=new VJI<String>();properties.Add("SystemDataType");properties.Add(systemType);properties.Add(EId.dha);properties.Add(keys[i].l);properties.Add(EId.M);properties.Add(String.Concat(keys[i].G));Vzb column=new Vzb(i,base.U,this.y,tableName,"P_"+keys[i].l,dataType,-1,precision,length,scale,false,false,false,isNullable,isKey,isReadOnly,false,null,null,properties);columns.c(column); }
        }

        private void AddIndexColumn(AV columns,String tableName) {
            // _index takes the next ordinal after the parent keys and is marked as a key.
            Vzb column=new Vzb(columns.K(),base.U,this.y,tableName,"_index",11,-1,Cb.g(11),Cb.e(11,-1),Cb.U(11),false,false,false,false,true,false,false,null,null,null);columns.c(column);
        }

        private void AddValueColumns(AV columns,MU[]values,String tableName) {
            // Ordinals are i plus offset, so a value whose type name matches "empty" is skipped
            // but still uses up its ordinal. Code 14 becomes data type 16 when G.dge is set, and
            // data type 16 is sized with G.dfz.
            int offset=columns.K();for(int i=0;i<values.Length;i++) { String systemType=EIJ.w(values[i].G);int dataType=EIJ.P(values[i].G);if(values[i].G==14&&G.dge) { dataType=16; }bool isNullable=false;bool isKey=false;VTE size=this.typeMapper.Q(dataType,dataType==16?G.dfz:-1,-1,-1);int precision=size.x;int length=size.J;int scale=size.B;bool isReadOnly=false;bool isClustering=false;bool isCounter=false;if(EUN.B.Equals(values[i].D)) { isClustering=true; }if(!PP.xc("empty",values[i].b)) { if(EUN.o.Equals(values[i].b)) { isCounter=true; }if(dataType==7) { length=G.dga;precision=G.dga;scale=G.L; }VJI<String>properties=new VJI<String>();if(isClustering) { properties.Add(EUN.i);properties.Add(EUN.i); }if(isCounter) { properties.Add(EUN.S);properties.Add(EUN.S); }properties.Add("SystemDataType");properties.Add(systemType);properties.Add(EId.dha);String name=values[i].l;properties.Add(name);properties.Add(EId.M);properties.Add(String.Concat(values[i].G));Vzb column=new Vzb(i+offset,base.U,this.y,tableName,name,dataType,-1,precision,length,scale,false,false,false,isNullable,isKey,isReadOnly,false,null,null,properties);columns.c(column); } }
        }

        private Vzb[]BuildColumns(MW table) {
            // Columns come out as parent keys, then _index, then values. For a single unnamed
            // value, list<int> at {users, tags} yields a column named tags.
            String tableName=PP.MV(G.lO,table.e);MU[]keys=table.Y();AV columns=new AV();this.AddParentKeyColumns(columns,tableName,keys);this.AddIndexColumn(columns,tableName);if(table.s.Length==1&&table.s[0].l==null) { AddValueColumns(columns,new MU[1] { new MU(table.e[table.e.Length-1],table.s[0].G,table.s[0].b,table.s[0].D) },tableName); } else if(table.s.Length==2&&table.s[0].l==null&&table.s[1].l==null) { AddValueColumns(columns,new MU[2] { new MU("key",table.s[0].G,table.s[0].b,table.s[0].D),new MU("value",table.s[1].G,table.s[1].b,table.s[1].D) },tableName); } else if("tuple".Equals(table.dhb)) { AddValueColumns(columns,table.s,tableName); } else { AddValueColumns(columns,table.s,tableName); }Vzb[]result=columns.L();
            return result;
        }
        /// <summary>
        /// Sizes every synthesized column.
        /// </summary>
        private Cy typeMapper;
}
}
