using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a value type, so changing a copy leaves the original unchanged.
/// </summary>
public struct ProductionLogic
{
  public int requirements;
  public int exclusions;
}


public struct SymbolRange
{
  public int min;
  public int max;
  public string symbol;
}


/// <summary>
/// Named production rules read from a text asset, one production a line:
///
///   # a comment
///   Name flag !flag : Symbol Symbol{2} Symbol{1,3}
///
/// The line's production belongs to rule Name and only applies when every flag is set in the
/// logic state and no !flag is. Several lines with the same name are alternatives, in order.
/// Symbol{n} occurs n times, Symbol{min,max} between min and max times, a plain Symbol once.
/// A symbol with a rule of its own expands; any other symbol is a terminal. Each flag name gets
/// the next bit of the logic state in the order it first appears in the text.
/// </summary>
public class GenerationRules
{
  public string hash;

  Dictionary<string, ProductionRule> rules = new Dictionary<string, ProductionRule>();
  Dictionary<string, int> flagBits = new Dictionary<string, int>();


  /// <summary>
  /// With a hash, the rules saved as path_hash are used when they exist (the rules an old replay
  /// ran on); otherwise the current rules at path.
  /// </summary>
  public static GenerationRules FromResource(string path, string hash = null)
  {
    TextAsset asset = null;
    if (hash != null)
      asset = Resources.Load<TextAsset>(path + "_" + hash);
    if (asset == null)
      asset = Resources.Load<TextAsset>(path);
    return Parse(asset.text);
  }


  static GenerationRules Parse(string text)
  {
    var result = new GenerationRules();
    result.hash = GetHash(text);
    foreach (var rawLine in text.Split('\n'))
    {
      var line = rawLine;
      int comment = line.IndexOf('#');
      if (comment >= 0)
        line = line.Substring(0, comment);
      line = line.Trim();
      if (line.Length == 0)
        continue;

      int colon = line.IndexOf(':');
      var head = line.Substring(0, colon).Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
      var body = line.Substring(colon + 1).Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);

      var production = new ProductionRule.Production();
      for (int i = 1; i < head.Length; i++)
      {
        if (head[i].StartsWith("!"))
          production.logic.exclusions |= result.GetFlagBit(head[i].Substring(1));
        else
          production.logic.requirements |= result.GetFlagBit(head[i]);
      }

      production.symbols = new SymbolRange[body.Length];
      for (int i = 0; i < body.Length; i++)
      {
        var range = new SymbolRange();
        var token = body[i];
        int brace = token.IndexOf('{');
        if (brace < 0)
        {
          range.symbol = token;
          range.min = 1;
          range.max = 1;
        }
        else
        {
          range.symbol = token.Substring(0, brace);
          var counts = token.Substring(brace + 1, token.Length - brace - 2).Split(',');
          range.min = int.Parse(counts[0]);
          range.max = int.Parse(counts[counts.Length - 1]);
        }
        production.symbols[i] = range;
      }

      ProductionRule rule;
      if (!result.rules.TryGetValue(head[0], out rule))
      {
        rule = new ProductionRule();
        rule.name = head[0];
        result.rules.Add(rule.name, rule);
      }
      rule.productions.Add(production);
    }
    return result;
  }


  /// <summary>
  /// FNV-1a over the text, so the same text gives the same hash in every run.
  /// </summary>
  static string GetHash(string text)
  {
    uint h = 2166136261;
    foreach (char c in text)
    {
      h ^= c;
      h *= 16777619;
    }
    return h.ToString("x8");
  }


  int GetFlagBit(string flag)
  {
    int bit;
    if (!flagBits.TryGetValue(flag, out bit))
    {
      bit = 1 << flagBits.Count;
      flagBits.Add(flag, bit);
    }
    return bit;
  }


  /// <summary>
  /// Flag names that no rule mentions add nothing.
  /// </summary>
  public int GetLogicState(string[] stateFlags)
  {
    int state = 0;
    foreach (var flag in stateFlags)
    {
      int bit;
      if (flagBits.TryGetValue(flag, out bit))
        state |= bit;
    }
    return state;
  }


  public bool TryGetRule(string name, out ProductionRule rule)
  {
    return rules.TryGetValue(name, out rule);
  }


  public HashSet<string> GetTerminalSymbolsSet()
  {
    var terminals = new HashSet<string>();
    foreach (var rule in rules.Values)
      foreach (var production in rule.productions)
        foreach (var range in production.symbols)
          if (!rules.ContainsKey(range.symbol))
            terminals.Add(range.symbol);
    return terminals;
  }
}
