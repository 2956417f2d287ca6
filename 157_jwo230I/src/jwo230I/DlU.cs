/*
 * Builds view-table metadata rows from parsed service definitions. xw takes each requested
 * service, and GenerateForService walks its Get operations; for each operation whose request
 * children all have Q "0" and whose response holds an unbounded child, it emits a table for that
 * child plus tables for nested elements. Every row passes through AddTable into s, filtered by the
 * TableName restriction that GenerateForService stores in m_tableName. CollapseDataChildren
 * narrows the xpath past wrapper _Data levels, and GenerateKeyTables gives nested elements unique
 * names by adding ancestor names until none collide.
 */
using System;

namespace jwo230I
{
  internal class DlU : DUS, bP
  {
    public string PB()
    {
      return "";
    }


    public void xw( fbM a_outputStream )
    {
      jw( a_outputStream );

      // The schemaname restriction is resolved through DUS.y; when Hw.Fe holds for it, no rows are
      // written at all.
      string schemaName = DUS.y( a_outputStream.dT( "schemaname" ), A );
      if ( Hw.Fe( schemaName ) ) return;

      string[] serviceNames = Dlc.l( A );
        
      // Each entry Hw.Io splits out at ',' is handled as its own service, so a restriction naming
      // two services produces tables for both.
      foreach ( string s in Hw.Io( schemaName, ',' ) )
      {
        GenerateForService( s, serviceNames );
      }
    }

    /// <summary>
    /// Set per service from the TableName restriction and read by AddTable to drop tables that do
    /// not match, so it must be assigned before any AddTable call.
    /// </summary>
    private string m_tableName;
    private void GenerateForService( string service, string[] serviceNames )
    {
      service = k( service );
      if ( Hw.Fe( service ) ) return;
      
      // Services not found in serviceNames by Hw.gB are skipped, so an unknown schema name yields
      // no rows.
      if ( ! Hw.gB( serviceNames, service, true ) ) return;
      
      m_tableName = s.dT( "TableName" );
      
      t( service );
      fgH<string, DMI> types = Dlz.V( f( service ) );
      DfS<DMD> operations = Dlz.C( f( service ) );
      DfS<DMD> messages = Dlz.J( f( service ) );

      // Only the children of the first operations entry are walked below.
      if ( operations == null || operations.H() == 0 ) return;
      

      // create a dictionary of message names and messages
      fgH<string, DMD> messageMap = new fgH<string, DMD>();
      foreach ( DMD m in messages ) messageMap.xK( m.m, m );

      DDv xpath = new DDv();
      foreach ( DMD operation in operations.S( 0 ).t )
      {
        // get the input and output messages for the operation
        DMD input=null, output=null;
        foreach ( DMD io in operation.t )
        {
          if ( io.m.Equals( "input" ) ) input = io;
          else if ( io.m.Equals( "output" ) ) output = io;
        }
        // Only operations whose name starts with "Get" and that have both an input and an output
        // are considered.
        if ( input == null || output == null || ! operation.m.StartsWith( "Get" ) ) continue;

        // get the type for the input message
        string s_input = input.S.t( "message" );
        // The first 8 characters of the message reference are dropped before lookup, as
        // Substring(8) does for the output message below.
        DMD m_inputMessage = messageMap.t( DDE.vj( s_input, 8 ) );
        string s_inputElement = m_inputMessage.t.S( 0 ).S.t( "element" );
        // Rewriting the wd: prefix to the full namespace makes the name match the keys of types.
        s_inputElement = s_inputElement.Replace( "wd:", "urn:com.workday/bsvc:" );
        DMI dmi = types.t( s_inputElement );
        if ( dmi == null ) continue;    // should never happen

        dmi = types.t( "urn:com.workday/bsvc:" + dmi.C );
        bool validType = false;
        // The request qualifies only if every child of the checked DME has Q "0". A DME in N is
        // checked in preference to the element itself, and any other shape is rejected.
        if ( dmi.N != null && dmi.N is DME )
        {
          // for these types we just go to its sequence
          validType = IsValidMessageType( (DME) dmi.N );
        }
        else if ( dmi is DME )
        {
          validType = IsValidMessageType( (DME) dmi );
        }
        if ( ! validType) continue;


        DMD m_outputMessage = messageMap.t( output.S.t( "message" ).Substring( 8 ) );
        String s_outputElement = m_outputMessage.t.S(0).S.t("element");
        if ( s_inputElement == null ) break;         // should never happen
        
        s_outputElement = s_outputElement.Replace( "wd:", "urn:com.workday/bsvc:" );
        dmi = types.t( s_outputElement );
        if ( dmi == null ) continue;    // should never happen
        

        // The xpath is restarted for each operation and begins with the output element's name.
        xpath.Q( 0 );
        W( xpath, dmi.d );
        
        dmi = types.t( "urn:com.workday/bsvc:" + dmi.C );

        DMI responseDMI = g(types, dmi);
        // Operations whose response type has no child with K "unbounded" produce no table.
        bool hasRepeated = HasUnboundedChild(responseDMI);
        if ( ! hasRepeated ) continue;
        
        if (responseDMI != null && (responseDMI is DME))
        {
          // serviceOp is the input message name with its Get_/InputMsg affixes and every '_' and
          // '-' removed; it names the table and keys the DlM overrides.
          string serviceOp = GetOperationName(m_inputMessage.m);
          if ( !IsSupportedOperation(service, serviceOp) ) continue;
          
          W(xpath, "Response_Data");
          DME dme = (DME)responseDMI;
          foreach (DMI dmi2 in dme.D)
          {
            DMI dmi3 = dmi2;
            // The first unbounded child is taken, unless DlM.r names a child for this operation,
            // in which case only a child with that name qualifies.
            if (dmi2.K.Equals("unbounded") && (!DlM.r.ContainsKey(serviceOp) || dmi3.d.Equals(DlM.r.t(serviceOp))))
            {
              // When every child down the N chain is unbounded, or DlM.T lists the operation,
              // break leaves the loop and no table is made.
              bool allUnbounded = AllChildrenUnbounded(dmi3);
              if (allUnbounded)
              {
                break;
              }
              if (DlM.T.ContainsKey(serviceOp))
              {
                break;
              }
              // DUq.U decides per operation whether nested data stays inline; only non-inline
              // operations collapse wrapper _Data levels, which also lengthens the xpath.
              bool inline = DUq.U(A, serviceOp);
              W(xpath, dmi3.d);
              if (!inline)
              {
                dmi3 = CollapseDataChildren(dmi3, xpath);
              }
              DlN table = new DlN(serviceOp, s_inputElement, dmi3.C, xpath.ToString(), I(dmi3));
              AddTable(table, service);
              
              Egx<Dlg> elements = new Egx<Dlg>();
              string key = null, element = null;
              // DlM.A and DlM.x supply an override key and element for specific operations;
              // otherwise both stay null.
              if ( DlM.A.ContainsKey( serviceOp ) )
              {
                key = DlM.A.t( serviceOp );
                element = DlM.x.t( serviceOp );
              }
              fgH<string, Egx<Dlg>> keyMap = new fgH<string, Egx<Dlg>>();
              // b fills elements and keyMap, which GenerateKeyTables needs to name and add the
              // nested tables under this table.
              b( types, dmi3, elements, keyMap, null, new DDv(), xpath, key, element, false, inline );
              GenerateKeyTables( keyMap, elements, table, service );
              // At most one table, plus its key tables, is produced per operation.
              break;
            }
          }
        }
      }
    }


    /// <summary>
    /// Returns the element whose rows repeat, recording each step in the xpath through W. For
    /// example, a type with children Worker_Reference and an unbounded Worker_Data moves to
    /// Worker_Data; if that type has one unbounded Personal_Data child, the result is
    /// Personal_Data.
    /// </summary>
    private DMI CollapseDataChildren( DMI a_parentDmi, DDv a_xpath )
    {
      if ( ! ( a_parentDmi.N is DME ) ) return a_parentDmi;

      DME parent = (DME) a_parentDmi.N;
      if ( parent.D.H() != 2 ) return a_parentDmi;        // if we don't have two children, we don't recurse

      DMI firstChild = parent.D.S(0);
      DMI secondChild = parent.D.S(1);

      // The pair may appear in either order; any other pair returns the input unchanged and leaves
      // the xpath untouched.
      if ( IsReference( firstChild ) && IsRepeatedData( secondChild ) )
      {
        a_parentDmi = secondChild;
      }
      else if ( IsReference( secondChild ) && IsRepeatedData( firstChild ) )
      {
        a_parentDmi = firstChild;
      }
      else
      {
        return a_parentDmi;
      }

      // From here on each accepted step is recorded, and the loop ends only through one of its
      // returns.
      W( a_xpath, a_parentDmi.d );
      
      // keep descending while there is a single repeated _Data child
      while ( true )
      {
        // make sure we have a complextype
        if ( ! ( a_parentDmi.N is DME ) ) return a_parentDmi;

        DME complex = (DME) a_parentDmi.N;

        // must be one child
        if ( complex.D.H() != 1 ) return a_parentDmi;
        
        // must be _Data
        if ( ! IsRepeatedData( complex.D.S(0) ) ) return a_parentDmi;

        a_parentDmi = complex.D.S(0);
        W( a_xpath, a_parentDmi.d );
      }
    }


    private bool IsRepeatedData( DMI dmi )
    {
      // Both conditions are required: an unbounded child whose name does not end in _Data does not
      // count, and neither does a _Data child that is not unbounded.
      return dmi.K.Equals( "unbounded" ) && dmi.d.EndsWith( "_Data" );
    }
    
    private bool IsReference( DMI dmi )
    {
      // Universal ID data counts as a reference even though its name also ends in _Data.
      return dmi.d.EndsWith( "_Reference" ) || dmi.d.EndsWith( "_Universal_ID_Data" );
    }
    

    private bool IsSupportedOperation(string service, string b)
    {
      // Only this one service and operation pair is excluded, compared through Hw.HY.
      if (Hw.HY(service, "Human_Resources") && Hw.HY(b, "ChangeWorkContactInformation")) return false;
      
      return true;
    }
    

    /// <summary>
    /// recurse into the child elements of the parent and its nested type. if any
    /// child is not unbounded, return false.
    /// </summary>
    private static bool AllChildrenUnbounded( DMI a_parentDmi )
    {
      bool validType = true;
        
      // A non-DME element, or one with no children, passes this level, so the result rests on its
      // N chain.
      if ( a_parentDmi is DME )
      {
        DME parent = (DME) a_parentDmi;
          
        for ( int i = 0; i < parent.D.H(); i++ )
        {
          if ( ! parent.D.S(i).K.Equals( "unbounded" ) )
          {
            validType = false;
            break;
          }
        }
      }

      if ( validType && a_parentDmi.N != null )
      {
        validType = AllChildrenUnbounded( a_parentDmi.N );
      }

      return validType;
    }
    
    
    /// <summary>
    /// return true if this dmi has a child element with maxOccurs=unbounded
    /// </summary>
    private bool HasUnboundedChild( DMI a_parentDmi )
    {
      bool hasUnbounded = false;
      
      // A null or non-DME element counts as having no unbounded child.
      if ( a_parentDmi != null && a_parentDmi is DME )
      {
        DME parent = (DME) a_parentDmi;

        foreach ( DMI dmi in parent.D )
        {
          if ( dmi.K.Equals( "unbounded" ) ) hasUnbounded = true;
        }
      }
      
      return hasUnbounded;
    }
    

    /// <summary>
    /// A DME with no children is valid; a single child whose Q is not "0" makes the operation
    /// ineligible.
    /// </summary>
    private bool IsValidMessageType( DME dme )
    {
      foreach ( DMI dmi in dme.D )
      {
        if ( ! dmi.Q.Equals( "0" ) ) return false;
      }
      
      return true;
    }
    

    /// <summary>
    /// First gives each collected element that lacks one a name e.b, then adds a child table for
    /// every element except xsd-typed ones, names ending in _ID or _Reference, and complex ID
    /// elements.
    /// </summary>
    private void GenerateKeyTables( fgH<string, Egx<Dlg>> a_keyMap, Egx<Dlg> a_elements, DlN a_t, string a_service )
    {
      DDv nameTemp = new DDv();
      fgH<string, bool> nameMap = new fgH<string, bool>();

      foreach ( Dlg e in a_elements )
      {
        // Elements already named, whether before the call or within an earlier colliding group,
        // are skipped.
        if ( e.b != null ) continue;

        string key = l(e, nameTemp);
        Egx<Dlg> list = a_keyMap.t(key);
        // A key that no other element shares is used directly as the name.
        if ( list.cE() == 1 )
        {
          e.b = key;
          continue;
        }
        
        DDv[] tempArray = new DDv[ list.cE() ];
        bool[] nameArray = new bool[ list.cE() ];

        for ( int i = 0; i < nameArray.Length; i++ ) 
        {
          nameArray[i] = false;
          tempArray[i] = new DDv();
        }

        // list2 holds, for each entry, the element that supplies its next name part; it starts as
        // a copy of list.
        Egx<Dlg> list2 = new Egx<Dlg>( list.cE() );
        for ( int i = 0; i < list.cE(); i++ ) list2.Add( list.vw(i) );

        bool done = false;
        // Each round adds to the temp name of every unresolved entry the name of its current list2
        // element, joined with '_'. Entries whose temp is unique in that round get e.b = J(name,
        // key) and are marked done, and the loop ends when all are resolved.
        while ( ! done )
        {
          done = true;
          nameMap.Clear();

          for ( int i = 0; i < list2.cE(); i++ )
          {
            if ( nameArray[i] ) continue;
            done = false;
            Dlg d = list2.vw(i);

            if ( tempArray[i].b() == 0 ) tempArray[i].Kh( d.k.d );
            else tempArray[i].vd( 0, "_" ).vd( 0, d.k.d );
            
            string temp = tempArray[i].ToString();
            // By the end of a round, nameMap holds true for a temp seen once and false for one
            // seen more than once among unresolved entries.
            if ( nameMap.ContainsKey( temp ) ) nameMap.xK( temp, false );
            else nameMap.xK( temp, true );
          }
          
          for ( int i = 0; i < list2.cE(); i++ )
          {
            if ( nameArray[i] ) continue;
            Dlg d = list2.vw(i);
            string temp = tempArray[i].ToString();
            if ( nameMap.t( temp ) )
            {
              Dlg e2 = list.vw(i);
              e2.b = J( d.k.d, key );
              nameArray[i] = true;
            }
            else
            {
              // Still colliding: the entry moves to d.p, so the next round adds another name part.
              list2.k( i, d.p );
            }
          }
        }
      }


      foreach ( Dlg e in a_elements )
      {
        if ( e.k.d.Equals( "ID" ) && e.k.N is DME )
        {
          continue;
        }
        
        if ( ! ( e.k.V.Equals( "xsd" ) || e.k.d.EndsWith( "_ID" ) || e.k.d.EndsWith( "_Reference" ) ) )
        {
          // The child table name appends e.b to the table's name, so a table Workers and e.b
          // Address give Workers_Address; request type, response type and xpath come from that
          // table.
          string tableName = a_t.i + "_" + e.b;
          DlN newT = new DlN( tableName, a_t.K, a_t.q, a_t.L, I( e.k ) );
          newT.D( e.k.C, e.O );
          AddTable( newT, a_service );
        }
      }
    }
    

    /// <summary>
    /// 4 is the length of "Get_", and 16, 11 and 8 are the lengths of "_RequestInputMsg",
    /// "GetInputMsg" and "InputMsg". The branch order matters because a name ending in GetInputMsg
    /// also ends in InputMsg, and any other name yields null.
    /// </summary>
    private string GetOperationName( string name )
    {
      string r_return = null;
      
      if ( name.StartsWith( "Get_" ) && name.EndsWith( "_RequestInputMsg" ) )
      {
        r_return = DDE.M(name, 4, name.Length - 16);
        r_return = r_return.Replace("_", "");
        r_return = r_return.Replace("-", "");
      }
      else if ( name.EndsWith( "GetInputMsg" ) )
      {
        r_return = DDE.M(name, 0, name.Length - 11);
        r_return = r_return.Replace("_", "");
        r_return = r_return.Replace("-", "");
      }
      else if ( name.EndsWith( "InputMsg" ) )
      {
        r_return = DDE.M(name, 0, name.Length - 8);
        r_return = r_return.Replace("_", "");
        r_return = r_return.Replace("-", "");
      }
      
      return r_return;
    }


    private void AddTable( DlN a_t, string a_service )
    {
      // Tables whose name ends with Integration_Field_Override_Data are never written.
      if ( a_t.i.EndsWith( "Integration_Field_Override_Data" ) ) return;
        
      // When a TableName restriction is set, only a table matching it through Hw.HY is written.
      if ( ! Hw.Fe( m_tableName ) && ! Hw.HY( m_tableName, a_t.i ) ) return;
        
      // The schema-level fields are set first, then a_t writes its own fields through s.jP(), and
      // s.jL() runs once the row is complete.
      s.FE( "TableType", "VIEW" );
      s.FE( "BaseCatalogName", A.Ao() );
      s.FE( "BaseSchemaName", a_service );
      a_t.t( s.jP() );
      s.jL();
    }


  }


}
