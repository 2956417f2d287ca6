/*
 * Parses and holds an insert statement: INTO and a table, then either DEFAULT VALUES or an
 * optional column list. The column list is followed by a SELECT query, an EXEC call (LBj), or an
 * LQp.T clause and VALUES rows. ParseRow reads each row, checks its length against the column list
 * and writes each value back into the matching column. N returns the rows, building one from the
 * column values when none were parsed. Uj and Ui set or extend the condition, and Wl copies
 * through Uz.
 */
using System;
namespace rho230R {
public class LHW : LOA {
    /// <summary>
    /// Holds the SELECT query or the LBj call; u() casts it to LGK.
    /// </summary>
    protected LOA o;
    private LOj<LBt> columns;
    private LBr where;
    private LGt output;
    /// <summary>
    /// Keyword text returned by K; LHD sets it in its constructors.
    /// </summary>
    protected string bzw = "INSERT";
    /// <summary>
    /// Set only when the statement used DEFAULT VALUES; read through V.
    /// </summary>
    private bool defaultValues = false;
    /// <summary>
    /// Starts empty; N may add one row built from the columns' values.
    /// </summary>
    private LOj<LBL[]> rows = new LOj<LBL[]>();
    public LHW(OV options):base(options){
    }
    /// <summary>
    /// Visits this node, each column if there is a column list, then the table.
    /// </summary>
    public override void Uq(Lij visitor) {
        visitor.UR(this);
        if(columns!=null){
            foreach(LBt column in columns){
                column.Uq(visitor);
            }
        }
        visitor.UR(byv);
    }
    public override LOj<LBt> Wq() {
        LOj<LBt> result;
        if(columns!=null){
            result = columns;
        }
        else{
            result = base.Wq();
        }
        return result;
    }
    public override void Ud(LOj<LBt> list) {
        columns = list;
    }
    public void H(LOj<LBL[]> list) {
        rows = list;
    }
    /// <summary>
    /// If no rows were parsed and a column list exists, builds one row from each column's aC() and
    /// stores it, so later calls return that same row. For example, columns holding 1 and 2 give
    /// the row [1, 2], and an empty column list adds a zero-length row.
    /// </summary>
    public LOj<LBL[]> N() {
        LBL[] row;
        if(rows.x()==0 && columns!=null){
            row = new LBL[columns.x()];
            for(int index = 0; index < row.Length; index++){
                row[index] = columns.L(index).aC();
            }
            rows.Add(row);
        }
        LOj<LBL[]> result = rows;
        return result;
    }
    public string K() {
        string result = bzw;
        return result;
    }
    public LGt r() {
        LGt result = output;
        return result;
    }
    public LHW(LGN parser,OV options):base(options){
        parser.T();
        I(parser);
        LGU token = parser.f();
        // DEFAULT VALUES leaves columns null, so Wq falls back to the base columns and no rows are
        // parsed.
        if(token.K("DEFAULT")){
            parser.T();
            parser.o("VALUES");
            defaultValues = true;
        }
        else{
            // A token equal to LGU.U opens a column list read by LQp.c up to LGU.M. Without it the
            // list is empty, and ParseRow then checks no row lengths.
            if(token.Equals(LGU.U)){
                parser.f(LGU.U.y);
                columns = LQp.c(parser,this);
                parser.f(LGU.M.y);
            }
            else{
                columns = new LOj<LBt>();
            }
            LGU next = parser.f();
            if(next.K("SELECT")){
                o = LQp.M(parser,options);
                // With a column list, the SELECT must give the same number of columns unless its
                // T() holds; for example, three columns against a two-column SELECT throws.
                if((columns.x() > 0) && (o.Wq().x()!=columns.x()) && !((LGK)o).T()){
                    throw parser.y(LEV.H("SQL column count does not match."));
                }
            }
            else if(next.K("EXEC")){
                o = new LBj(parser,options);
            }
            else{
                // LQp.T runs before the VALUES keyword is required, and its result is kept as
                // output.
                output = LQp.T(parser,this);
                if(!parser.T().K("VALUES")){
                    throw parser.y(LEV.H("Expected 'VALUES'. Found: {0}",parser.I()));
                }
                // Rows are read one group at a time, separated by commas, and each is stored as an
                // array via c(typeof(LBL)).
                while(true){
                    LAQ<LBL> row = new LAQ<LBL>();
                    this.ParseRow(parser, row);
                    rows.Add(row.c(typeof(LBL)));
                    LGU separator = parser.f();
                    if(separator.K(",")){
                        parser.T();
                        continue;
                    }
                    else{
                        break;
                    }
                }
                LQp.Q(this, parser);
            }
        }
    }
    public override LBr WR() {
        LBr result = where;
        return result;
    }
    public override void Uj(LBr condition) {
        where = condition;
    }
    /// <summary>
    /// Combines a new condition with any existing one instead of replacing it; for example, an
    /// existing A plus B becomes LBK(A, And, B).
    /// </summary>
    public override void Ui(LBr condition) {
        if(where==null){
            where = condition;
        }
        else{
            where = new LBK(where, LHA.And, condition);
        }
    }
    public override object Wl() {
        LHW copy = new LHW((OV)null);
        copy.Uz(this);
        return copy;
    }
    /// <summary>
    /// Each reference field is cloned with Wl when set; bzw and the DEFAULT VALUES flag are copied
    /// by value.
    /// </summary>
    protected override void Uz(LOA source) {
        base.Uz(source);
        LHW other = ((LHW)source);
        bzw = other.bzw;
        o = other.o==null ? null : (LGK)other.o.Wl();
        columns = other.columns==null ? null : (LOj<LBt>)other.columns.Wl();
        rows = other.rows==null ? null : (LOj<LBL[]>)other.rows.Wl();
        defaultValues = other.defaultValues;
        where = other.where==null ? null : (LBr)other.where.Wl();
        output = other.output==null ? null : (LGt)other.output.Wl();
    }
    /// <summary>
    /// The parsing constructor calls this first, and subclasses may override it. It requires INTO,
    /// throws when KO.jj holds for the name, and stores the table with byu as its last two parts.
    /// </summary>
    public virtual void I(LGN parser) {
        parser.f("INTO");
        LGB table = LQp.H(parser,bys);
        if(KO.jj(table.r())){
            throw parser.y(LEV.H("Expected table name but statement ended prematurely."));
        }
        byu = table.r();
        byv = new LGB(table.N(),table.K(),byu,byu);
    }
    /// <summary>
    /// Requires '(' first. With a column list, an extra value throws at the top of the loop and a
    /// short row throws after the closing token; for example, columns (a, b) with VALUES (1) ends
    /// with index 1 below 2 and fails. A value parsed as an LHL is stored as a String literal of
    /// its name. Each column is replaced by an unaliased LHL with no table that carries the value,
    /// so the list ends up holding the last row's values.
    /// </summary>
    private void ParseRow(LGN parser, LAQ<LBL> row) {
        LBL value;
        LHL column;
        if(!parser.T().K("(")){
            throw parser.y(LEV.H("Expected '('. Found: {0}",parser.I()));
        }
        int index = 0;
        while(true){
            if((columns.x() > 0) && (index >= columns.x())){
                throw parser.y(LEV.H("VALUES clause does not match with columns list."));
            }
            value = LQp.V(parser,this);
            if(value==null){
                throw parser.y(LEV.H("Expected value but statement ended prematurely."));
            }
            if((value is LHL)){
                value = new LUS(LUV.String,((LHL)value).N());
            }
            row.Add(value);
            if(columns.x() > 0){
                column = (LHL)columns.L(index);
                column = new LHL(column.N(),value);
                columns.H(index, column);
            }
            index = index + 1;
            if(parser.f().K(",")){
                parser.T();
                continue;
            }
            else{
                break;
            }
        }
        parser.f(LGU.M.y);
        if((columns.x() > 0) && (index < columns.x())){
            throw parser.y(LEV.H("VALUES clause does not match with columns list."));
        }
    }
    public LGK u() {
        LGK result = (LGK)o;
        return result;
    }
    public void e(LGK query) {
        o = query;
    }
    public bool V() {
        bool result = defaultValues;
        return result;
    }
}
}
