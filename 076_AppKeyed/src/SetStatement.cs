/*
 * Parses a SET statement from a SqlParser into an option name plus either an expression value or a
 * free-text argument, and supports cloning. After the SET keyword, the first token decides the
 * form. If its X() holds, that token becomes both OptionName and OptionKeyword, and OptionValue is
 * parsed by ParserHelper.X after parser.l("="). Otherwise the following tokens extend a multiword
 * name until it equals one of the fixed option names, and the remaining tokens are joined into
 * OptionArgument.
 */
using System;

namespace App.Keyed{
  internal class SetStatement:Statement{
    public string OptionName;
    public string OptionArgument;
    public string OptionKeyword;
    public Expression OptionValue;
    /// <summary>
    /// Names are matched whole through TextComparer.T, so a partial name such as STATISTICS keeps
    /// the name open for the next token.
    /// </summary>
    private static string[] KnownOptions=new string[8]
    {"SHOWPLAN_ALL","SHOWPLAN_TEXT","SHOWPLAN_XML","STATISTICS IO","STATISTICS XML","STATISTICS PROFILE","STATISTICS TIME","TRANSACTION ISOLATION LEVEL"};

    public SetStatement(IStatementFactory factory)
    :base(factory){
    }
    public SetStatement(SqlParser parser,IStatementFactory factory)
    :base(factory){
      parser.A("SET");
      Token token=parser.Y();
      // A first token with a null K stops parsing with error code 16, before any field is set.
      if(token.K==null){
        throw new DatabaseException(16,ErrorMessages.ac(parser.E()));
      }
      if(token.X()){
        this.OptionName=token.K;
        OptionKeyword=token.K;
        parser.l("=");
        OptionValue=(Expression)ParserHelper.X(parser,this);
      }else{
        this.OptionName=token.K;
        // For SET STATISTICS IO ON the name grows to STATISTICS IO, which is a known option, so ON
        // becomes OptionArgument. Tokens with an empty K are skipped in both phases.
        bool readingName=true;
        while(!parser.On()){
          token=parser.Y();
          // When On() reports true right after a token is taken, that token goes to the argument
          // even if the name is still open.
          if(parser.On()){
            readingName=false;
          }
          if(readingName){
            if(!string.IsNullOrEmpty(token.K)){
              this.OptionName=this.OptionName+" "+token.K;
            }
            if(IsKnownOption(this.OptionName)){
              readingName=false;
            }
          }else{
            if(!string.IsNullOrEmpty(token.K)){
              if(OptionArgument==null){
                OptionArgument=token.K;
              }else{
                OptionArgument=OptionArgument+" "+token.K;
              }
            }
          }
        }
      }
    }

    public bool IsVariableName(){
      return(OptionName!=null&&OptionName.StartsWith("@"));
    }

    private static bool IsKnownOption(string name){
      foreach(string option in KnownOptions){
        if(TextComparer.T(option,name)){
          return(true);
        }
      }
      return(false);
    }

    public override void Accept(ResultWriter writer){
    }

    /// <summary>
    /// The null factory goes to the base constructor. CopyFrom then fills every field, copying
    /// OptionValue through its own Clone and leaving a null value as null.
    /// </summary>
    public override object Clone(){
      SetStatement copy=new SetStatement(null);
      copy.CopyFrom(this);
      return(copy);
    }

    protected override void CopyFrom(Statement source){
      base.CopyFrom(source);
      SetStatement other=(SetStatement)source;
      this.OptionName=other.OptionName;
      OptionArgument=other.OptionArgument;
      OptionKeyword=other.OptionKeyword;
      OptionValue=other.OptionValue==null?null:(Expression)other.OptionValue.Clone();
    }
  }
}
