// Part of the start (stands in for Unity's scene and prefab files): the vehicle and costume showroom
// scenes, the leaderboard screen's objects and the leaderboard prefab.
using System;
using UnityEngine;

public static partial class Scenes
{
    public const string VehicleSelection = "VehicleSelection";
    public const string CostumeSelection = "CostumeSelection";
    public const string LeaderboardPrefab = "UI/Leaderboard";

    static partial void RegisterShowrooms()
    {
        Host.RegisterScene(2, VehicleSelection, BuildVehicleSelection);
        Host.RegisterScene(3, CostumeSelection, BuildCostumeSelection);
        Host.RegisterPrefab(LeaderboardPrefab, MakeLeaderboard);
    }

    /// <summary>The objects every showroom has: event system, sound, and the pack screens beside the showroom's screen.</summary>
    static void BuildShowroomCommon()
    {
        SceneBuilder.Build(@"
            EventSystem : EventSystem
            AudioManager : AudioSource AudioManager
            Canvas : Canvas
            Canvas/AllPacksScreen : AllPacksScreen
            !Canvas/PackContentsScreen : PackContentsScreen
            Canvas/PackContentsScreen/Title : Text
            Canvas/PackContentsScreen/Description : Text
            Canvas/PackContentsScreen/Items : Text
            Canvas/PackContentsScreen/Back : Button");
    }

    /// <summary>The purchase dialog (hidden), the status text, the notes and the pack tab of a showroom screen.</summary>
    static void BuildShopParts(string screen)
    {
        SceneBuilder.Build(@"
            !$/PurchaseDialog : PurchaseDialog
            $/PurchaseDialog/Label : Text
            $/PurchaseDialog/Coins : Button
            $/PurchaseDialog/Coins/Text : Text
            $/PurchaseDialog/Store : Button
            $/PurchaseDialog/Store/Text : Text
            $/PurchaseDialog/Cancel : Button
            $/TransactionStatus
            $/TransactionStatus/Text : Text
            $/AvailabilityNote
            $/PurchaseNote
            $/PackWindow
            $/PackWindow/Button : Button
            $/PackWindow/Text : Text
            $/Back : Button
            $/Use : Button
            $/Buy : Button
            $/Buy/Text : Text".Replace("$", screen));
    }

    static void BuildVehicleSelection()
    {
        BuildShowroomCommon();
        BuildShopParts("Canvas/VehicleScreen");
        SceneBuilder.Build(@"
            ForcedCostumePreview : VehicleForcedCostumePreview
            CarSelection : CarSelection
            Canvas/VehicleScreen/HearseNote
            Canvas/VehicleScreen/SelectionHighlight : CopyTransform
            Canvas/VehicleScreen/SpecialWindow : SpecialWindow
            Canvas/VehicleScreen/SpecialWindow/Missiles
            Canvas/VehicleScreen/SpecialWindow/Shield
            Canvas/VehicleScreen/SpecialWindow/Armor
            Canvas/VehicleScreen/SpecialWindow/LMG
            Canvas/VehicleScreen/SpecialWindow/Hourglass
            Canvas/VehicleScreen/SpecialWindow/Coins
            Canvas/VehicleScreen/SpecialWindow/Coins/Text : Text
            Canvas/VehicleScreen/CarName : Text
            Canvas/VehicleScreen/CarNameBG : Image
            Canvas/VehicleScreen/Next : Button
            Canvas/VehicleScreen/Previous : Button
            Canvas/VehicleScreen/StandardButton : Button Image SelectionCategoryContainer
            Canvas/VehicleScreen/PremiumButton : Button Image SelectionCategoryContainer
            Canvas/VehicleScreen/SpecialButton : Button Image SelectionCategoryContainer
            Canvas/VehicleScreen/MycarsButton : Button Image SelectionCategoryContainer
            Canvas/VehicleScreen/Order : Text
            Canvas/VehicleScreen/TrialNote
            Canvas/VehicleScreen/TrialBanner
            Canvas/VehicleScreen/TrialBanner/Button : Button
            Canvas/VehicleScreen : VehicleScreen
            Canvas/VehicleScreen.VehicleScreen.forcedCostumeManager = @ForcedCostumePreview");
        // One model for each vehicle, in index order.
        Transform cars = SceneBuilder.Make(null, "CarSelection").transform;
        // Each model here is an empty object named by its vehicle id and parented under
        // CarSelection, with no mesh, renderer or component of its own.
        foreach (VehicleInfo info in VehicleInfoSet.instance.data)
            new GameObject(info.id).transform.SetParent(cars, false);
    }

    static void BuildCostumeSelection()
    {
        BuildShowroomCommon();
        BuildShopParts("Canvas/CostumeScreen");
        SceneBuilder.Build(@"
            CrashEffectsPreview/Confetti
            CrashEffectsPreview/Sparks
            CrashEffectsPreview/Feathers
            ObjectTrailPreview/Rainbow
            ObjectTrailPreview/Fire
            ObjectTrailPreview/Smoke
            Canvas/CostumeScreen/CostumeName : Text
            Canvas/CostumeScreen/CostumeName/Order : Text
            Canvas/CostumeScreen/Gradient : Image
            Canvas/CostumeScreen/ToMale : Button Image SelectionCategoryContainer
            Canvas/CostumeScreen/ToFemale : Button Image SelectionCategoryContainer
            Canvas/CostumeScreen/ToOwned : Button Image SelectionCategoryContainer
            Canvas/CostumeScreen/SelectionHighlight : CopyTransform
            Canvas/CostumeScreen/BodyNext : Button
            Canvas/CostumeScreen/BodyPrevious : Button
            Canvas/CostumeScreen/SpecialWindow
            Canvas/CostumeScreen/SpecialWindow/CoinTab
            Canvas/CostumeScreen/SpecialWindow/CoinTab/Coins : Text
            Canvas/CostumeScreen/SpecialWindow/Effects/Confetti
            Canvas/CostumeScreen/SpecialWindow/Effects/Sparks
            Canvas/CostumeScreen/SpecialWindow/Effects/Feathers
            Canvas/CostumeScreen/SpecialWindow/Effects : CostumeSpecialEffectsWindow
            Canvas/CostumeScreen/Coins
            Canvas/CostumeScreen/Coins/Text : Text
            Canvas/CostumeScreen : CostumeScreen");
        MakeShowroomDoll("DollMale", "DriverMale");
        MakeShowroomDoll("DollFemale", "DriverFemale");
    }

    /// <summary>
    /// A rider doll: the animator with its controller, and the meshes laid out as on the run's riders (the
    /// body's in the order costume prefabs list them, then the head's, which costumes leave alone).
    /// </summary>
    static void MakeShowroomDoll(string name, string controller)
    {
        GameObject doll = SceneBuilder.Build(name + " : Animator\n" + string.Join("\n", Array.ConvertAll(showroomDollMeshes, mesh => name + "/" + mesh + " : MeshFilter")));
        doll.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/" + controller);
        // Each doll mesh here is a new, empty Mesh that carries only a name ("Doll " plus the
        // object's name), with no vertices or other geometry.
        foreach (MeshFilter filter in doll.GetComponentsInChildren<MeshFilter>())
            filter.sharedMesh = new Mesh { name = "Doll " + filter.name };
    }

    static readonly string[] showroomDollMeshes = { "Pelvis", "Pelvis/Torso", "Pelvis/Torso/Head/Face", "Pelvis/Legs" };

    /// <summary>
    /// The leaderboard screen (its dialogs hidden, the feedback text, the spinner and a "Boards" holder for
    /// leaderboard items) under parent.
    /// </summary>
    public static GameObject BuildLeaderboards(GameObject parent)
    {
        SceneBuilder.Build(parent, @"
            Leaderboards/ConnectFacebook : Button
            !Leaderboards/LeaderboardDialog : PopupDialog
            !Leaderboards/LeaderboardEntryDialog : PopupDialog
            !Leaderboards/SignUpDialog : PopupDialog
            Leaderboards/SignUpDialog/Dialog/InputField : InputField
            Leaderboards/SignUpDialog/Dialog/Submit : Button
            Leaderboards/Feedback : Animator
            Leaderboards/Feedback/Text : Text
            Leaderboards/WorkingSpinner
            Leaderboards/Boards
            Leaderboards : LeaderboardsScreen");
        GameObject screen = parent.transform.Find("Leaderboards").gameObject;
        screen.GetComponent<LeaderboardsScreen>().leaderboardPrefab = Resources.Load<GameObject>(LeaderboardPrefab);
        return screen;
    }

    /// <summary>A leaderboard item: the header button and five entries, each with its texts and social button.</summary>
    static GameObject MakeLeaderboard()
    {
        GameObject board = SceneBuilder.Build(new GameObject("Leaderboard"), "Header : Button");
        board.AddComponent<Animator>();
        for (int i = 0; i < 5; i++)
            SceneBuilder.Build(board, string.Format(@"
                EntriesScrollview/Viewport/Entries/Entry{0}/SocialButton : Button
                EntriesScrollview/Viewport/Entries/Entry{0}/Name : Text
                EntriesScrollview/Viewport/Entries/Entry{0}/Rank : Text
                EntriesScrollview/Viewport/Entries/Entry{0}/Distance : Text
                EntriesScrollview/Viewport/Entries/Entry{0} : LeaderboardEntry", i));
        return board;
    }
}
