/*
 * Turns formula text into the expression tree used by the code generator, using an LALR parser
 * from the GOLD parser engine built from a grammar table. The table comes from a file, an embedded
 * resource or a caller's stream. It must match the numbering in the two enums here, because the
 * parse result is walked by comparing token ids against them. CreateObject recurses over the
 * reduction tree. Nonterminals become BinaryExpression, UnaryExpression or Variable nodes or pass
 * their one useful child through, while terminals become a bit number, a variable type or null for
 * punctuation. Parse errors reach the caller through the handlers it registers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using com.calitha.goldparser;
using com.calitha.commons;
using PrineFen.Plugins.Common.LogicRules.Exceptions;
using PrineFen.Plugins.Common.LogicRules.Expressions;

namespace PrineFen.Plugins.Common.LogicRules
{
  public class LogicRuleParser
  {
    #region Rule Constants
    /// <summary>
    /// The values are the rule ids from the grammar table, so they must follow its order; the
    /// comments give each production. Entries without a comment are single-symbol productions that
    /// only pass their child through.
    /// </summary>
    private enum RuleConstants : int
    {
      RULE_STATEMENT_MINUSGT = 0, //Statement ::= LogicRule '->' LValue
      RULE_STATEMENT = 1,
      RULE_LVALUE_GLOBALMEMORY_DOT_BITNUMBER = 2, //LValue ::= 'globalMemory' '.' BitNumber
      RULE_LOGICRULE_PIPE = 3, //LogicRule ::= LogicRule '|' ConjExpr
      RULE_LOGICRULE_CARET = 4, //LogicRule ::= LogicRule '^' ConjExpr
      RULE_LOGICRULE = 5,
      RULE_CONJEXPR_AMP = 6, //ConjExpr ::= ConjExpr '&' UnaryExpr
      RULE_CONJEXPR = 7,
      RULE_UNARYEXPR_EXCLAM = 8, //UnaryExpr ::= '!' UnaryExpr
      RULE_UNARYEXPR = 9,
      RULE_OPERAND = 10, //Operand ::= Variable
      RULE_OPERAND_LPARAN_RPARAN = 11, //Operand ::= '(' LogicRule ')'
      RULE_VARIABLE_DOT_BITNUMBER = 12, //Variable ::= IDENTIFIER '.' BitNumber
      RULE_IDENTIFIER_SysStatusGlobal = 13, //IDENTIFIER ::= 'sysStatusGlobal'
      RULE_IDENTIFIER_SysStatusError = 14, //IDENTIFIER ::= 'sysStatusError'
      RULE_IDENTIFIER_SysStatusWarning = 15, //IDENTIFIER ::= 'sysStatusWarning'
      RULE_IDENTIFIER_MemorySetPC = 16, //IDENTIFIER ::= 'memorySetPC'
      RULE_IDENTIFIER_MemoryGlobal = 17, //IDENTIFIER ::= 'memoryGlobal'
      RULE_IDENTIFIER_MemoryCycle = 18, //IDENTIFIER ::= 'memoryCycle'
      RULE_IDENTIFIER_MemoryLocal = 19, //IDENTIFIER ::= 'localMemory'
      RULE_IDENTIFIER_StatusFrequency = 20, //IDENTIFIER ::= 'statusFrequency'
      RULE_IDENTIFIER_StatusVariable = 21, //IDENTIFIER ::= 'statusVariable'
      RULE_IDENTIFIER_cnTestPoint = 22, //IDENTIFIER ::= 'controlTestPoint'
      RULE_IDENTIFIER_cnTestStability = 23, //IDENTIFIER ::= 'controlTestStability'
      RULE_IDENTIFIER_cnTestJumpFlag = 24, //IDENTIFIER ::= 'controlTestJumpFlag'
      RULE_IDENTIFIER_cnTestJumpActive = 25, //IDENTIFIER ::= 'controlTestJumpActive'
      RULE_IDENTIFIER_cnTestTrend = 26, //IDENTIFIER ::= 'controlTestTrend'
    }

    #endregion

    #region Symbol Constants

    /// <summary>
    /// The ids of the grammar's symbols in table order. Terminals are below 26 and nonterminals run
    /// from 26 up.
    /// </summary>
    private enum SymbolConstants : int
    {
      SYMBOL_EOF = 0, // (EOF)
      SYMBOL_ERROR = 1, // (Error)
      SYMBOL_WHITESPACE = 2, // Whitespace
      SYMBOL_EXCLAM = 3, // '!'
      SYMBOL_AMP = 4, // '&'
      SYMBOL_LPARAN = 5, // '('
      SYMBOL_RPARAN = 6, // ')'
      SYMBOL_DOT = 7, // '.'
      SYMBOL_CARET = 8, // '^'
      SYMBOL_PIPE = 9, // '|'
      SYMBOL_MINUSGT = 10, // '->'
      SYMBOL_BITNUMBER = 11, // BitNumber
      SYMBOL_cnTestJumpActive = 12, // controlTestJumpActive
      SYMBOL_cnTestJumpFlag = 13, // controlTestJumpFlag
      SYMBOL_cnTestPoint = 14, // controlTestPoint
      SYMBOL_cnTestStability = 15, // controlTestStability
      SYMBOL_cnTestTrend = 16, // controlTestTrend
      SYMBOL_MemoryCycle = 17, // memoryCycle
      SYMBOL_MemoryGlobal = 18, // memoryGlobal
      SYMBOL_MemoryLocal = 19, // localMemory
      SYMBOL_MemorySetPC = 20, // memorySetPC
      SYMBOL_StatusFrequency = 21, // statusFrequency
      SYMBOL_StatusVariable = 22, // statusVariable
      SYMBOL_SysStatusError = 23, // sysStatusError
      SYMBOL_SysStatusGlobal = 24, // sysStatusGlobal
      SYMBOL_SysStatusWarning = 25, // sysStatusWarning
      SYMBOL_CONJEXPR = 26, // <ConjExpr>
      SYMBOL_IDENTIFIER = 27, // <IDENTIFIER>
      SYMBOL_LOGICRULE = 28, // <LogicRule>
      SYMBOL_LVALUE = 29, // <LValue>
      SYMBOL_OPERAND = 30, // <Operand>
      SYMBOL_STATEMENT = 31, // <Statement>
      SYMBOL_UNARYEXPR = 32, // <UnaryExpr>
      SYMBOL_VARIABLE = 33, // <Variable>
    }
    #endregion

    #region Fields
    /// <summary>
    /// Built once in Init and reused by every Parse call.
    /// </summary>
    private LALRParser parser;
    #endregion

    #region Constructors

    public LogicRuleParser(string filename)
    {
      // Opened read-only with shared read access, so other readers of the file are not blocked.
      var inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
      Init(inputStream);
      // The stream is closed as soon as Init returns, so the table has to be read from it within
      // Init.
      inputStream.Close();
    }

    public LogicRuleParser(string baseName, string resourceName)
    {
      // The table bytes come from a resource of this assembly, found by base name and resource
      // name, and are wrapped in a memory stream.
      var inputStream = new MemoryStream(ResourceUtil.GetByteArrayResource(Assembly.GetExecutingAssembly(), baseName, resourceName));
      Init(inputStream);
      inputStream.Close();
    }

    public LogicRuleParser(Stream stream)
    {
      // The caller keeps ownership of the stream; it is not closed here.
      Init(stream);
    }

    private void Init(Stream stream)
    {
      parser = new CGTReader(stream).CreateNewParser();
      // With TrimReductions off, single-symbol rules such as Operand ::= Variable still produce
      // their own nonterminal tokens. That is why CreateObjectFromNonTerminal has pass-through
      // cases for them.
      parser.TrimReductions = false;
      parser.StoreTokens = LALRParser.StoreTokensMode.NoUserObject;
    }
    #endregion

    #region Parse

    public Expression Parse(string source)
    {
      // Returns null when the parser yields no token. Any result that is not an Expression also
      // becomes null through the as cast.
      var token = parser.Parse(source);
      var obj = (token != null) ? CreateObject(token) : null;
      return obj as Expression;
    }
    #endregion

    #region Handler Methods

    public void SetTokenErrorHandler(LALRParser.TokenErrorHandler handler)
    {
      // Handlers are added to the event, so repeated calls register several handlers and none are
      // removed.
      parser.OnTokenError += handler;
    }

    public void SetParseErrorHandler(LALRParser.ParseErrorHandler handler)
    {
      parser.OnParseError += handler;
    }
    #endregion

    #region Create Token Methods

    /// <summary>
    /// Terminal tokens are the leaves of the reduction tree; every other token is treated as a
    /// nonterminal.
    /// </summary>
    private Object CreateObject(Token token)
    {
      var terminal = token as TerminalToken;
      return (terminal != null) ? CreateObjectFromTerminal(terminal) : CreateObjectFromNonTerminal((NonterminalToken) token);
    }

    /// <summary>
    /// The cast lets null through, but throws InvalidCastException when a child yields a non-null
    /// value that is not an Expression.
    /// </summary>
    private Expression CreateExpression(Token token)
    {
      return (Expression) CreateObject(token);
    }

    /// <summary>
    /// Operators, punctuation and whitespace carry no value and give null. Only bit numbers and the
    /// area keywords yield values, and the Variable and LValue rules consume them.
    /// </summary>
    private static Object CreateObjectFromTerminal(TerminalToken token)
    {
      switch (token.Symbol.Id)
      {
        case (int) SymbolConstants.SYMBOL_EOF: // (EOF)
          return null;
        case (int) SymbolConstants.SYMBOL_ERROR: // (Error)
          return null;
        case (int) SymbolConstants.SYMBOL_WHITESPACE: // Whitespace
          return null;
        case (int) SymbolConstants.SYMBOL_EXCLAM: // '!'
          return null;
        case (int) SymbolConstants.SYMBOL_AMP: // '&'
          return null;
        case (int) SymbolConstants.SYMBOL_LPARAN: // '('
          return null;
        case (int) SymbolConstants.SYMBOL_RPARAN: // ')'
          return null;
        case (int) SymbolConstants.SYMBOL_DOT: // '.'
          return null;
        case (int) SymbolConstants.SYMBOL_CARET: // '^'
          return null;
        case (int) SymbolConstants.SYMBOL_PIPE: // '|'
          return null;
        case (int) SymbolConstants.SYMBOL_MINUSGT: // '->'
          return null;
        // Parsed with a fixed en-US culture, so the result does not depend on the machine's
        // settings. byte.Parse throws OverflowException for values above 255.
        case (int) SymbolConstants.SYMBOL_BITNUMBER: // BitNumber
        {
          var culture = new CultureInfo("en-US");
          return byte.Parse(token.Text, culture);
        }
        case (int) SymbolConstants.SYMBOL_cnTestJumpActive: // controlTestJumpActive
          return Variable.EType.cnTestJumpActive;
        case (int) SymbolConstants.SYMBOL_cnTestJumpFlag: // controlTestJumpFlag
          return Variable.EType.cnTestJumpFlag;
        case (int) SymbolConstants.SYMBOL_cnTestPoint: // controlTestPoint
          return Variable.EType.cnTestPoint;
        case (int) SymbolConstants.SYMBOL_cnTestStability: // controlTestStability
          return Variable.EType.cnTestStability;
        case (int) SymbolConstants.SYMBOL_cnTestTrend: // controlTestTrend
          return Variable.EType.cnTestTrend;
        case (int) SymbolConstants.SYMBOL_MemoryCycle: // memoryCycle
          return Variable.EType.MemoryCycle;
        case (int) SymbolConstants.SYMBOL_MemoryGlobal: // memoryGlobal
          return Variable.EType.MemoryGlobal;
        // The localMemory keyword maps to Variable.EType.MemoryPort, which InstructionCodeGen
        // encodes with no data area.
        case (int) SymbolConstants.SYMBOL_MemoryLocal: // localMemory
          return Variable.EType.MemoryPort;
        case (int) SymbolConstants.SYMBOL_MemorySetPC: // memorySetPC
          return Variable.EType.MemorySetPC;
        case (int) SymbolConstants.SYMBOL_StatusFrequency: // statusFrequency
          return Variable.EType.StatusFrequency;
        case (int) SymbolConstants.SYMBOL_StatusVariable: // statusVariable
          return Variable.EType.StatusVariable;
        case (int) SymbolConstants.SYMBOL_SysStatusError: // sysStatusError
          return Variable.EType.SysStatusError;
        case (int) SymbolConstants.SYMBOL_SysStatusGlobal: // sysStatusGlobal
          return Variable.EType.SysStatusGlobal;
        case (int) SymbolConstants.SYMBOL_SysStatusWarning: // sysStatusWarning
          return Variable.EType.SysStatusWarning;
        // Nonterminal ids are not expected on terminal tokens; they give null as well.
        case (int) SymbolConstants.SYMBOL_CONJEXPR: // <ConjExpr>
          return null;
        case (int) SymbolConstants.SYMBOL_IDENTIFIER: // <IDENTIFIER>
          return null;
        case (int) SymbolConstants.SYMBOL_LOGICRULE: // <LogicRule>
          return null;
        case (int) SymbolConstants.SYMBOL_LVALUE: // <LValue>
          return null;
        case (int) SymbolConstants.SYMBOL_OPERAND: // <Operand>
          return null;
        case (int) SymbolConstants.SYMBOL_STATEMENT: // <Statement>
          return null;
        case (int) SymbolConstants.SYMBOL_UNARYEXPR: // <UnaryExpr>
          return null;
        case (int) SymbolConstants.SYMBOL_VARIABLE: // <Variable>
          return null;
        default:
          // Reached for any id outside SymbolConstants, such as one from a table whose numbering
          // differs from this enum.
          throw new SymbolException("Unknown symbol");
      }
    }

    /// <summary>
    /// Builds the node for one reduction by its rule id, recursing into children through
    /// CreateObject. Tokens holds the right-hand side in order, so index 1 skips a leading operator
    /// and index 2 skips a middle one.
    /// </summary>
    public Object CreateObjectFromNonTerminal(NonterminalToken token)
    {
      switch (token.Rule.Id)
      {
        case (int) RuleConstants.RULE_STATEMENT_MINUSGT: // Statement ::= LogicRule '->' LValue  
          // The value being assigned goes left and the LValue target goes right. For example,
          // "sysStatusGlobal.1 -> globalMemory.2" becomes Assign(Variable(SysStatusGlobal, 1),
          // Variable(MemoryGlobal, 2)).
          return new BinaryExpression(BinaryExpression.EOperation.Assign, CreateExpression(token.Tokens[0]), CreateExpression(token.Tokens[2]));
        case (int) RuleConstants.RULE_STATEMENT:
          return CreateExpression(token.Tokens[0]);
        case (int) RuleConstants.RULE_LVALUE_GLOBALMEMORY_DOT_BITNUMBER: // LValue ::= 'globalMemory' '.' BitNumber  
          // The target is always a MemoryGlobal variable. The bit number is unboxed from the boxed
          // byte that the BitNumber terminal case returns.
          return new Variable(Variable.EType.MemoryGlobal, (byte) (CreateObject(token.Tokens[2])));
        case (int) RuleConstants.RULE_LOGICRULE_PIPE: // LogicRule ::= LogicRule '|' ConjExpr  
          // The rule is left-recursive, so "a | b ^ c" becomes Xor(Or(a, b), c), and operators on
          // the same level group from the left.
          return new BinaryExpression(BinaryExpression.EOperation.BitwiseOr, CreateExpression(token.Tokens[0]), CreateExpression(token.Tokens[2]));
        case (int) RuleConstants.RULE_LOGICRULE_CARET: // LogicRule ::= LogicRule '^' ConjExpr  
          return new BinaryExpression(BinaryExpression.EOperation.BitwiseXor, CreateExpression(token.Tokens[0]), CreateExpression(token.Tokens[2]));
        case (int) RuleConstants.RULE_LOGICRULE:
          return CreateExpression(token.Tokens[0]);
        case (int) RuleConstants.RULE_CONJEXPR_AMP: // ConjExpr ::= ConjExpr '&' UnaryExpr  
          // & is reduced within ConjExpr, below | and ^, so it binds tighter: "a | b & c" becomes
          // Or(a, And(b, c)).
          return new BinaryExpression(BinaryExpression.EOperation.BitwiseAnd, CreateExpression(token.Tokens[0]), CreateExpression(token.Tokens[2]));
        case (int) RuleConstants.RULE_CONJEXPR:
          return CreateExpression(token.Tokens[0]);
        case (int) RuleConstants.RULE_UNARYEXPR_EXCLAM: // UnaryExpr ::= '!' UnaryExpr  
          // Negation applies to a UnaryExpr, so "!!a" nests two Negation nodes.
          return new UnaryExpression(UnaryExpression.EOperation.Negation, CreateExpression(token.Tokens[1]));
        case (int) RuleConstants.RULE_UNARYEXPR:
          return CreateExpression(token.Tokens[0]);
        case (int) RuleConstants.RULE_OPERAND: // Operand ::= Variable  
          return CreateExpression(token.Tokens[0]);
        case (int) RuleConstants.RULE_OPERAND_LPARAN_RPARAN: // Operand ::= '(' LogicRule ')'  
          return CreateExpression(token.Tokens[1]);
        case (int) RuleConstants.RULE_VARIABLE_DOT_BITNUMBER: // Variable ::= IDENTIFIER '.' BitNumber  
          // The IDENTIFIER child reduces to the boxed Variable.EType of its keyword, and the
          // BitNumber child to a boxed byte. Each unbox needs exactly that type.
          return new Variable((Variable.EType) (CreateObject(token.Tokens[0])), (byte) (CreateObject(token.Tokens[2])));
        case (int) RuleConstants.RULE_IDENTIFIER_SysStatusGlobal: // IDENTIFIER ::= 'sysStatusGlobal'  
          // Each IDENTIFIER rule forwards its single keyword terminal, which
          // CreateObjectFromTerminal maps to a variable type.
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_SysStatusError: // IDENTIFIER ::= 'sysStatusError'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_SysStatusWarning: // IDENTIFIER ::= 'sysStatusWarning'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_MemorySetPC: // IDENTIFIER ::= 'memorySetPC'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_MemoryGlobal: // IDENTIFIER ::= 'memoryGlobal'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_MemoryCycle: // IDENTIFIER ::= 'memoryCycle'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_MemoryLocal: // IDENTIFIER ::= 'localMemory'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_StatusFrequency: // IDENTIFIER ::= 'statusFrequency'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_StatusVariable: // IDENTIFIER ::= 'statusVariable'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_cnTestPoint: // IDENTIFIER ::= 'controlTestPoint'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_cnTestStability: // IDENTIFIER ::= 'controlTestStability'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_cnTestJumpFlag: // IDENTIFIER ::= 'controlTestJumpFlag'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_cnTestJumpActive: // IDENTIFIER ::= 'controlTestJumpActive'  
          return CreateObject(token.Tokens[0]);
        case (int) RuleConstants.RULE_IDENTIFIER_cnTestTrend: // IDENTIFIER ::= 'controlTestTrend'  
          return CreateObject(token.Tokens[0]);
        default:
          // Any rule id outside RuleConstants throws RuleException.
          throw new RuleException("Unknown rule");
      }
    }
    #endregion
  }
}
