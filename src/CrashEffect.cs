/// <summary>
/// A costume's crash effect. Values 1..N are named like the children of the costume showroom's
/// "CrashEffectsPreview" object and of the special effects window.
/// </summary>
public class CrashEffect
{
    public enum Effect
    {
        None,
        Confetti,
        Sparks,
        Feathers
    }
}
