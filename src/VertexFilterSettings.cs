/*
 * Selects vertices whose HSV colour lies inside inclusive ranges and remaps their hue, saturation
 * and value by a multiply and an add. ApplyHSV and ApplyModifier apply the same mapping; the first
 * changes the values in place and the second returns the resulting RGB colour.
 */
using UnityEngine;

[CreateAssetMenu(fileName="VertexFilterSettings")]
public class VertexFilterSettings : ScriptableObject
{
  [Header("Input Values")]
  [Range(0, 1)] public float hueMin = 0.145f;
  [Range(0, 1)] public float hueMax = 0.249f;
  [Range(0, 1)] public float satMin = 0.7f;
  [Range(0, 1)] public float satMax = 1f;
  [Range(0, 1)] public float valMin = 0.1725f;
  [Range(0, 1)] public float valMax = 0.718f;

  [Header("Output Values")]
  public float hueMul = 1;
  public float hueAdd;
  public float satMul = 1;
  public float satAdd;
  public float valMul = 1;
  public float valAdd;



  /// <summary>
  /// Every bound is inclusive, so a hue exactly equal to hueMin or hueMax matches.
  /// </summary>
  public bool Matches(float hue, float sat, float val)
  {
    return hue >= hueMin && hue <= hueMax &&
      sat >= satMin && sat <= satMax &&
      val >= valMin && val <= valMax;
  }


  public void ApplyHSV(ref float hue, ref float sat, ref float val)
  {
    // Mathf.Repeat wraps hue into [0, 1): hue 0.9 with hueMul 1 and hueAdd 0.2 gives 1.1, which
    // wraps to 0.1.
    hue = Mathf.Repeat((hue*hueMul) + hueAdd, 1);
    // Saturation and value are not clamped here, so multipliers or offsets can push them outside
    // [0, 1].
    sat = (sat*satMul) + satAdd;
    val = (val*valMul) + valAdd;
  }


  public Color ApplyModifier(float hue, float sat, float val)
  {
    return Color.HSVToRGB(
      Mathf.Repeat((hue*hueMul) + hueAdd, 1),
      (sat*satMul) + satAdd,
      (val*valMul) + valAdd);
  }
}
