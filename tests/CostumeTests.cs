/*
 * Checks how a costume reshapes a loaded rider: the doll body takes the costume's pieces in order,
 * the face and head shadow stay, no costume clone is left in the scene, and a vehicle's own rider
 * keeps its built-in clothes until it is dressed otherwise.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CostumeTests : TestHost
{
    /// <summary>
    /// Mesh names of every MeshFilter under the driver, in the order GetComponentsInChildren
    /// returns them; the tests index into this list, so that order matters.
    /// </summary>
    static string[] Meshes(Driver driver)
    {
        return driver.GetComponentsInChildren<MeshFilter>().Select(f => f.sharedMesh.name).ToArray();
    }

    [Fact]
    public void TheDollsBodyTakesTheCostumesMeshesInOrderAndTheHeadIsLeftAlone()
    {
        Driver rider = Play.Load().myDriver;
        rider.ApplyCostume(CostumeInfoSet.instance.GetIndex("astronaut"));
        Host.Step();
        Assert.Equal(new[] { "astronaut Pelvis", "astronaut Torso", "Doll Face", "astronaut Legs", "Doll HeadShadow" },
            Meshes(rider).Select(n => n.Replace(" Instance", "")));
        Assert.Equal(0, Play.Count("astronaut(Clone)"));
    }

    [Fact]
    public void AVehiclesOwnRiderWearsItsOwnClothesUnlessDressedOtherwise()
    {
        GameData.SetCostume(0, 0);
        Driver rider = Play.Load("icecream").myDriver;
        Assert.StartsWith("IceCreamMan Torso", Meshes(rider)[1]);

        rider.ApplyCostume(CostumeInfoSet.instance.GetIndex("chicken"));
        Assert.StartsWith("chicken Torso", Meshes(rider)[1]);
    }
}
