// Stands in for the Calitha GOLD parser engine API (tokens, symbols, rules); the engine stand-in
// builds its own parse tables from a plain-text grammar (see CGTReader.cs).
using System;

namespace com.calitha.goldparser
{
  public class Symbol
  {
    internal Symbol(int id, string name)
    {
      Id = id;
      Name = name;
    }

    public int Id { get; }

    internal string Name { get; }

    /// <summary>Literal text of a terminal, or null.</summary>
    internal string Text { get; set; }

    /// <summary>Character class of a terminal made of one or more such characters, or null.</summary>
    internal Func<char, bool> CharSet { get; set; }

    internal bool IsNonterminal => Name.StartsWith("<");

    /// <summary>Length of this terminal's match at pos (0: no match).</summary>
    internal int Match(string input, int pos)
    {
      if (Text != null)
        return string.CompareOrdinal(input, pos, Text, 0, Text.Length) == 0 ? Text.Length : 0;
      var end = pos;
      while (CharSet != null && end < input.Length && CharSet(input[end]))
        end++;
      return end - pos;
    }

    public override string ToString() => Name;
  }

  public class Rule
  {
    internal Rule(int id, Symbol lhs, Symbol[] rhs)
    {
      Id = id;
      Lhs = lhs;
      Rhs = rhs;
    }

    public int Id { get; }

    internal Symbol Lhs { get; }

    internal Symbol[] Rhs { get; }

    public override string ToString() => Lhs + " ::= " + string.Join(" ", (object[]) Rhs);
  }

  public abstract class Token
  {
  }

  public class TerminalToken : Token
  {
    internal TerminalToken(Symbol symbol, string text)
    {
      Symbol = symbol;
      Text = text;
    }

    public Symbol Symbol { get; }

    public string Text { get; }
  }

  public class NonterminalToken : Token
  {
    internal NonterminalToken(Rule rule, Token[] tokens)
    {
      Rule = rule;
      Tokens = tokens;
    }

    public Rule Rule { get; }

    public Token[] Tokens { get; }
  }
}
