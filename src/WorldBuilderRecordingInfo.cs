using System.IO;

/// <summary>
/// The world generation parameters of a recorded run: the builder's seed and the hashes of the
/// section and prop rules it used, so that playback builds the same world.
/// </summary>
public class WorldBuilderRecordingInfo
{
    public int seed = -1;
    public string rulesHash;
    public string propRulesHash;

    public void Write(BinaryWriter bin)
    {
        bin.Write(seed);
        bin.Write(rulesHash);
        bin.Write(propRulesHash);
    }

    public void Read(BinaryReader bin)
    {
        seed = bin.ReadInt32();
        rulesHash = bin.ReadString();
        propRulesHash = bin.ReadString();
    }
}
