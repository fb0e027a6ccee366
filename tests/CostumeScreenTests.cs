/*
 * Drives the costume screen of the showroom by tapping its buttons, then reads back the shown
 * costume name with its place in the row, which doll is active with its torso mesh, and which
 * effect previews are on. The tests cover the male, female and owned rows, wrapping at their ends,
 * opening on a deep-linked costume or with a vehicle that brings its own rider, buying through the
 * store, and what Use and Back save to GameData.
 */
using UnityEngine;
using Xunit;

public class CostumeScreenTests : ShowroomTest
{
    public CostumeScreenTests() : base("CostumeSelection", "CostumeScreen") { }

    string Shown()
    {
        // For the third of five costumes in a row this gives, for example, "Pop Star 3/5".
        return Text("CostumeName") + " " + Text("CostumeName/Order");
    }

    /// <summary>The doll on show (only one is) and the mesh on its torso.</summary>
    static string Doll()
    {
        // Assert.Single fails the test unless exactly one of the two dolls is active, then gives
        // that doll's name.
        string doll = Assert.Single(new[] { "DollMale", "DollFemale" }, d => Host.FindByPath(d).activeInHierarchy);
        return doll + ": " + Host.FindByPath(doll + "/Pelvis/Torso").GetComponent<MeshFilter>().sharedMesh.name;
    }

    /// <summary>The active children of the crash effect and trail previews and of the effects panel.</summary>
    static string Effects()
    {
        // Space-separated names from all three places, for example "Confetti Rainbow Confetti"; an
        // empty string when none is on, as for Rider.
        string shown = "";
        foreach (string path in new[] { "CrashEffectsPreview", "ObjectTrailPreview", "Canvas/CostumeScreen/SpecialWindow/Effects" })
            foreach (Transform child in Host.FindByPath(path).transform)
                if (child.gameObject.activeSelf)
                    shown += child.name + " ";
        return shown.Trim();
    }

    [Fact]
    public void PickingTheFemaleRidersCostume_DressesTheDoll_ShowsItsEffects_AndUseSavesIt()
    {
        GameData.SetCostumeUnlocked(5);
        Open();
        Assert.Equal("Rider 1/5", Shown());
        Assert.Equal("DollMale: rider Torso", Doll());

        Tap("ToFemale");
        Assert.Equal("Racer 1/5", Shown());
        Assert.Equal("DollFemale: racer Torso", Doll());
        Tap("BodyNext");
        Tap("BodyNext");
        Assert.Equal("Pop Star 3/5", Shown());
        Assert.Equal("DollFemale: popstar Torso", Doll());
        Assert.Equal("Confetti Rainbow Confetti", Effects());
        // Use saves the female driver, 1, with costume 5 and leaves driver 0's costume at 0.
        Tap("Use");
        BackInMain();
        Assert.Equal(1, GameData.GetDriver());
        Assert.Equal(5, GameData.GetCostume(1));
        Assert.Equal(0, GameData.GetCostume(0));
    }

    [Fact]
    public void Rows_WrapAndKeepTheirPlace_AndTheOwnedRowIsByName()
    {
        GameData.SetCostumeUnlocked(9);
        Open();
        // Stepping back from the first costume wraps to the last, 5/5, and stepping forward wraps
        // back to 1/5.
        Tap("BodyPrevious");
        Assert.Equal("Santa 5/5", Shown());
        Tap("BodyNext");
        Assert.Equal("Rider 1/5", Shown());
        Assert.Equal("", Effects());
        // This leaves the male row on Santa, which ToMale shows again later, because each row
        // keeps its place.
        Tap("BodyPrevious");

        Tap("ToFemale");
        Tap("BodyPrevious");
        Assert.Equal("Robot 5/5", Shown());
        Assert.Equal("Sparks Fire Sparks", Effects());
        Tap("ToMale");
        Assert.Equal("Santa 5/5", Shown());

        // The owned row has three entries with Rider second and Robot third, and it mixes dolls:
        // Robot dresses the female one.
        Tap("ToOwned");
        Assert.Equal("Rider 2/3", Shown());
        Tap("BodyNext");
        Assert.Equal("Robot 3/3", Shown());
        Assert.Equal("DollFemale: robot Torso", Doll());
        // Leaving the owned row on Robot opens the female row at Robot, 5/5.
        Tap("ToFemale");
        Assert.Equal("Robot 5/5", Shown());
    }

    [Fact]
    public void OpensOnADeepLinksCostume_AndAVanWithItsOwnRiderDressesTheDefaultCostumeAsHim()
    {
        // A static value set before opening, so the screen starts on costume 7, the female row's
        // Witch at 4/5.
        CostumeScreen.showThisCostume = 7;
        Open();
        Assert.Equal("Witch 4/5", Shown());
        Assert.Equal("DollFemale: witch Torso", Doll());

        // With vehicle 7 chosen, the default Rider costume dresses the male doll in the
        // IceCreamMan torso.
        GameData.SetVehicleUnlocked(7);
        GameData.SetVehicle(7);
        Open();
        Assert.Equal("Rider 1/5", Shown());
        Assert.Equal("DollMale: IceCreamMan Torso", Doll());
    }

    [Fact]
    public void Buy_AsksTheStore_WhichAnswersUnpaid_ACostumeNotForSaleHasNoBuy_AndBackSavesNothing()
    {
        StoreManager.PutUpForSale("chicken", null);
        Open();
        Tap("BodyNext");
        // Astronaut is not owned, so Use is hidden and Buy shows its price.
        Assert.Equal("Astronaut 2/5", Shown());
        Assert.False(Active("Use"));
        Assert.Equal("$1.99", Text("Buy/Text"));

        // The store answers with a failed purchase: the status shows, costume 2 stays unavailable
        // and Buy can still be tapped.
        Tap("Buy");
        Assert.Equal("Purchase failed.", Text("TransactionStatus/Text"));
        Assert.True(Active("TransactionStatus"));
        Assert.False(GameData.GetCostumeAvailable(2));
        Assert.True(Interactable("Buy"));

        // The third costume is not for sale, so it gets an availability note instead of Buy.
        Tap("BodyNext");
        Assert.False(Active("Buy"));
        Assert.True(Active("AvailabilityNote"));
        // Back saves nothing, so driver 0 keeps costume 0.
        Tap("Back");
        BackInMain();
        Assert.Equal(0, GameData.GetCostume(0));
    }
}
