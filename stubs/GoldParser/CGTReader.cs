// Stands in for the Calitha GOLD parser engine API (CGTReader). The engine reads a compiled grammar table (.cgt);
// this stand-in reads a plain-text grammar instead and builds its own SLR(1) parse tables from it.
//
// Grammar text: one entry a line; a line starting with '!' is a comment. First the symbols, ids in the order given:
//   (EOF), (Error)     end of input, unknown character
//   '->'               a terminal matching its quoted text
//   Name = 'text'      a named terminal matching the text
//   Name = {Digit}+    a terminal of one or more decimal digits ({Whitespace}+: of white space)
//   Name               a terminal without text (never matched)
//   <Name>             a nonterminal
// The tokenizer skips the symbol named Whitespace. Then the rules, ids in the order given:
//   <Name> ::= symbol symbol ...
// The left side of the first rule is the start symbol.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace com.calitha.goldparser
{
  public class CGTReader
  {
    private readonly List<Symbol> symbols = new List<Symbol>();
    private readonly List<Rule> rules = new List<Rule>();

    public CGTReader(Stream stream)
    {
      var reader = new StreamReader(stream);
      string line;
      while ((line = reader.ReadLine()) != null)
      {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("!"))
          continue;
        var arrow = line.IndexOf("::=", StringComparison.Ordinal);
        if (arrow < 0)
          symbols.Add(ReadSymbol(line));
        else
          rules.Add(new Rule(rules.Count, Find(line.Substring(0, arrow).Trim()),
                             line.Substring(arrow + 3).Split((char[]) null, StringSplitOptions.RemoveEmptyEntries).Select(Find).ToArray()));
      }
    }

    public LALRParser CreateNewParser()
    {
      var eof = Find("(EOF)");
      var all = rules.Concat(new[] { new Rule(-1, null, new[] { rules[0].Lhs }) }).ToList(); // the last one accepts

      // FIRST, nullable and FOLLOW
      var nullable = new HashSet<Symbol>();
      var first = symbols.ToDictionary(s => s, s => s.IsNonterminal ? new HashSet<Symbol>() : new HashSet<Symbol> { s });
      var follow = symbols.ToDictionary(s => s, s => new HashSet<Symbol>());
      follow[rules[0].Lhs].Add(eof);
      for (var changed = true; changed;)
      {
        changed = false;
        foreach (var rule in rules)
        {
          var allNullable = true;
          foreach (var s in rule.Rhs)
          {
            changed |= Union(first[rule.Lhs], first[s]);
            if (!nullable.Contains(s))
            {
              allNullable = false;
              break;
            }
          }
          if (allNullable)
            changed |= nullable.Add(rule.Lhs);

          var trailer = new HashSet<Symbol>(follow[rule.Lhs]);
          for (var i = rule.Rhs.Length - 1; i >= 0; i--)
          {
            var s = rule.Rhs[i];
            changed |= Union(follow[s], trailer);
            if (!nullable.Contains(s))
              trailer = new HashSet<Symbol>(first[s]);
            else
              trailer.UnionWith(first[s]);
          }
        }
      }

      // LR(0) item sets; table: shift/goto >= 0 (state), reduce < 0 (-index in all - 1)
      var states = new List<List<(int Rule, int Dot)>>();
      var keys = new Dictionary<string, int>();
      var table = new List<Dictionary<Symbol, int>>();

      int StateOf(IEnumerable<(int Rule, int Dot)> kernel)
      {
        var items = new HashSet<(int Rule, int Dot)>(kernel);
        var work = new Stack<(int Rule, int Dot)>(items);
        while (work.Count > 0)
        {
          var (r, dot) = work.Pop();
          if (dot < all[r].Rhs.Length && all[r].Rhs[dot].IsNonterminal)
            for (var n = 0; n < rules.Count; n++)
              if (rules[n].Lhs == all[r].Rhs[dot] && items.Add((n, 0)))
                work.Push((n, 0));
        }
        var sorted = items.OrderBy(i => i.Rule).ThenBy(i => i.Dot).ToList();
        var key = string.Join(" ", sorted);
        if (keys.TryGetValue(key, out var id))
          return id;
        keys[key] = states.Count;
        states.Add(sorted);
        table.Add(new Dictionary<Symbol, int>());
        return states.Count - 1;
      }

      StateOf(new[] { (all.Count - 1, 0) });
      for (var s = 0; s < states.Count; s++)
      {
        foreach (var group in states[s].Where(i => i.Dot < all[i.Rule].Rhs.Length).GroupBy(i => all[i.Rule].Rhs[i.Dot]).ToList())
          table[s][group.Key] = StateOf(group.Select(i => (i.Rule, i.Dot + 1)));
        foreach (var item in states[s].Where(i => i.Dot == all[i.Rule].Rhs.Length))
        {
          var rule = all[item.Rule];
          foreach (var lookahead in rule.Lhs == null ? new HashSet<Symbol> { eof } : follow[rule.Lhs])
            if (!table[s].TryAdd(lookahead, -item.Rule - 1))
              throw new InvalidDataException("Grammar is not SLR(1): " + rule + " on " + lookahead);
        }
      }
      return new LALRParser(symbols, all, table);
    }

    private static bool Union(HashSet<Symbol> target, HashSet<Symbol> source)
    {
      var count = target.Count;
      target.UnionWith(source);
      return target.Count != count;
    }

    private Symbol Find(string name)
    {
      return symbols.Find(s => s.Name == name) ?? throw new InvalidDataException("Unknown symbol: " + name);
    }

    private Symbol ReadSymbol(string line)
    {
      var equals = line.StartsWith("'") ? -1 : line.IndexOf('=');
      var symbol = new Symbol(symbols.Count, equals < 0 ? line : line.Substring(0, equals).Trim());
      var definition = equals < 0 ? line : line.Substring(equals + 1).Trim();
      if (definition.Length > 2 && definition.StartsWith("'") && definition.EndsWith("'"))
        symbol.Text = definition.Substring(1, definition.Length - 2);
      else if (definition == "{Digit}+")
        symbol.CharSet = c => c >= '0' && c <= '9';
      else if (definition == "{Whitespace}+")
        symbol.CharSet = char.IsWhiteSpace;
      else if (equals >= 0)
        throw new InvalidDataException("Unknown definition: " + line);
      return symbol;
    }
  }
}
