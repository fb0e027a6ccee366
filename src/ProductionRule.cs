using System.Collections.Generic;

/// <summary>
/// A named rule of GenerationRules: its alternative productions in the order they were written.
/// </summary>
public class ProductionRule
{
    public class Production
    {
        public ProductionLogic logic;
        public SymbolRange[] symbols;
    }

    public string name;
    public List<Production> productions = new List<Production>();
}
