using UnityEngine;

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
