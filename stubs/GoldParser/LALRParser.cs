// Stands in for the Calitha GOLD parser engine API (LALRParser): tokenizes and parses with the tables
// the stand-in's CGTReader builds from a plain-text grammar.
using System;
using System.Collections.Generic;

namespace com.calitha.goldparser
{
  public class LALRParser
  {
    public enum StoreTokensMode
    {
      Always,
      NoUserObject,
      Never
    }

    public delegate void TokenErrorHandler(LALRParser parser, TokenErrorEventArgs args);

    public delegate void ParseErrorHandler(LALRParser parser, ParseErrorEventArgs args);

    private readonly List<Symbol> symbols;
    private readonly List<Rule> rules;
    private readonly List<Dictionary<Symbol, int>> table;
    private readonly Symbol eof;
    private readonly Symbol error;

    internal LALRParser(List<Symbol> symbols, List<Rule> rules, List<Dictionary<Symbol, int>> table)
    {
      this.symbols = symbols;
      this.rules = rules;
      this.table = table;
      eof = symbols.Find(s => s.Name == "(EOF)");
      error = symbols.Find(s => s.Name == "(Error)");
    }

    public event TokenErrorHandler OnTokenError;

    public event ParseErrorHandler OnParseError;

    /// <summary>A rule with a single nonterminal on its right yields that nonterminal's token.</summary>
    public bool TrimReductions { get; set; }

    /// <summary>Never: reductions keep no child tokens (the stand-in has no user objects).</summary>
    public StoreTokensMode StoreTokens { get; set; }

    /// <summary>Token of the start symbol, or null on a token or parse error.</summary>
    public Token Parse(string input)
    {
      var states = new Stack<int>();
      var tokens = new Stack<Token>();
      states.Push(0);
      var pos = 0;
      var lookahead = NextToken(input, ref pos);
      while (true)
      {
        if (lookahead.Symbol == error)
        {
          OnTokenError?.Invoke(this, new TokenErrorEventArgs(lookahead));
          return null;
        }
        if (!table[states.Peek()].TryGetValue(lookahead.Symbol, out var action))
        {
          OnParseError?.Invoke(this, new ParseErrorEventArgs(lookahead));
          return null;
        }
        if (action >= 0)
        {
          states.Push(action);
          tokens.Push(lookahead);
          lookahead = NextToken(input, ref pos);
          continue;
        }
        var rule = rules[-action - 1];
        if (rule.Id < 0)
          return tokens.Pop();
        var children = new Token[rule.Rhs.Length];
        for (var i = children.Length - 1; i >= 0; i--)
        {
          states.Pop();
          children[i] = tokens.Pop();
        }
        tokens.Push(TrimReductions && children.Length == 1 && children[0] is NonterminalToken
                      ? children[0]
                      : new NonterminalToken(rule, StoreTokens == StoreTokensMode.Never ? new Token[0] : children));
        states.Push(table[states.Peek()][rule.Lhs]);
      }
    }

    private TerminalToken NextToken(string input, ref int pos)
    {
      while (true)
      {
        if (pos >= input.Length)
          return new TerminalToken(eof, "");
        Symbol best = null;
        var length = 0;
        foreach (var symbol in symbols)
        {
          var match = symbol.Match(input, pos);
          if (match > length)
          {
            best = symbol;
            length = match;
          }
        }
        if (best == null)
          return new TerminalToken(error, input.Substring(pos, 1));
        var token = new TerminalToken(best, input.Substring(pos, length));
        pos += length;
        // Only a symbol named Whitespace is skipped in this stub, unlike the GOLD engine, which
        // also skips the grammar's comment lines and blocks.
        if (best.Name != "Whitespace")
          return token;
      }
    }
  }

  public class TokenErrorEventArgs : EventArgs
  {
    internal TokenErrorEventArgs(TerminalToken token)
    {
      Token = token;
    }

    public TerminalToken Token { get; }
  }

  public class ParseErrorEventArgs : EventArgs
  {
    internal ParseErrorEventArgs(TerminalToken unexpectedToken)
    {
      UnexpectedToken = unexpectedToken;
    }

    public TerminalToken UnexpectedToken { get; }
  }
}
