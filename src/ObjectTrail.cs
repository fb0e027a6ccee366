/// <summary>
/// A costume's trail. Values 1..N are named like the children of the costume showroom's
/// "ObjectTrailPreview" object.
/// </summary>
public class ObjectTrail
{
    public enum Trail
    {
        None,
        Rainbow,
        Fire,
        Smoke
    }
}
