using System;
using System.Collections.Generic;

/// <summary>
/// Expands an axiom through GenerationRules one terminal symbol at a time. Only the symbols still
/// to come are kept, so a rule that ends by naming itself goes on for ever.
/// </summary>
public class SequenceProducer
{
    GenerationRules rules;
    int logicState;
    Random rng;
    Stack<string> pending = new Stack<string>();
    List<ProductionRule.Production> matching = new List<ProductionRule.Production>();

    public SequenceProducer(GenerationRules rules, string axiom, Random rng, int logicState)
    {
        this.rules = rules;
        this.logicState = logicState;
        Reset(axiom, rng);
    }

    public void Reset(string axiom, Random rng)
    {
        this.rng = rng;
        pending.Clear();
        pending.Push(axiom);
    }

    /// <summary>
    /// Returns null when the sequence is used up. A rule with no production allowed by the logic
    /// state expands to nothing. Without an rng the first allowed production and the minimum
    /// counts are taken.
    /// </summary>
    public string GetNextSymbol()
    {
        while (pending.Count > 0)
        {
            string symbol = pending.Pop();
            ProductionRule rule;
            if (!rules.TryGetRule(symbol, out rule))
                return symbol;

            matching.Clear();
            foreach (var production in rule.productions)
            {
                var logic = production.logic;
                if ((logicState & logic.requirements) == logic.requirements && (logicState & logic.exclusions) == 0)
                    matching.Add(production);
            }
            if (matching.Count == 0)
                continue;

            var chosen = rng == null ? matching[0] : matching[rng.Next(matching.Count)];
            // Pushed last to first, so the first symbol comes out first.
            for (int i = chosen.symbols.Length - 1; i >= 0; i--)
            {
                var range = chosen.symbols[i];
                int count = rng == null ? range.min : rng.Next(range.min, range.max + 1);
                for (int c = 0; c < count; c++)
                    pending.Push(range.symbol);
            }
        }
        return null;
    }
}
