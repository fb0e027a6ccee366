/*
 * Checks the static registry in PurchasePacks. Packs come from the download cache or from AddPack,
 * and are looked up by pack id, by each bundled item id, and by date window. Each test first calls
 * LoadAllFromCache, which drops packs added earlier, so one test's packs do not leak into another.
 * The first test reaches the private file cache through reflection to plant a pack file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

public class PurchasePacksTests : TestHost
{
    static PurchasePacks.Pack NewPack(string id, params string[] items)
    {
        return new PurchasePacks.Pack { productID = id, productIDs = items };
    }

    [Fact]
    public void LoadAllFromCache_RefusesASignedPackFile_AndDropsPacksAddedBefore()
    {
        // The pack file goes into the packs' cache as CachePack stores it: 256 signature bytes, then the JSON.
        var cache = (DownloadCache)typeof(PurchasePacks).GetField("fileCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Directory.CreateDirectory(cache.cachePath);
        byte[] json = Encoding.UTF8.GetBytes("{\"productID\":\"pack.cached\",\"items\":[\"car.cached\"]}");
        // The JSON starts at byte 256, after the signature area, in the layout a cached pack file
        // has.
        File.WriteAllBytes(cache.GetPath("pack.cached"), new byte[256].Concat(json).ToArray());
        cache.UseFile("pack.cached");
        PurchasePacks.LoadAllFromCache();
        PurchasePacks.AddPack(NewPack("pack.memory", "car.memory"));

        // This second load must also drop the memory pack added after the first one.
        PurchasePacks.LoadAllFromCache();

        Assert.Empty(PurchasePacks.GetAllPacks());
        // A lookup with no matching pack gives null rather than an empty result.
        Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("car.cached"));
        Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("car.memory"));
    }

    [Fact]
    public void Packs_AreFoundByIdAndByEachItem_UntilRemoved()
    {
        PurchasePacks.LoadAllFromCache();
        var one = NewPack("pack.one", "car.a", "car.b");
        var two = NewPack("pack.two", "car.b");
        PurchasePacks.AddPack(one);
        PurchasePacks.AddPack(two);

        Assert.Same(one, PurchasePacks.GetPackFromPackProductID("pack.one"));
        // car.b belongs to both packs, so its lookup returns two, sorted by id for a fixed order.
        Assert.Equal(new[] { one, two }, PurchasePacks.GetPacksFromBundledItemProductID("car.b").OrderBy(p => p.productID));
        // A second pack with a taken id is refused before its items are indexed.
        Assert.Throws<ArgumentException>(() => PurchasePacks.AddPack(NewPack("pack.one", "car.c")));
        // Because the refusal comes before indexing, car.c maps to no pack.
        Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("car.c"));

        PurchasePacks.RemovePack(one);

        Assert.Null(PurchasePacks.GetPackFromPackProductID("pack.one"));
        // Removing a pack unindexes its items, so car.a has no pack left and car.b keeps only the
        // second.
        Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("car.a"));
        Assert.Same(two, Assert.Single(PurchasePacks.GetPacksFromBundledItemProductID("car.b")));
    }

    [Fact]
    public void Packs_AreValidOnlyInsideTheirDateWindow()
    {
        DateTime now = DateTime.UtcNow;
        var sale = NewPack("pack.sale", "car.s");
        sale.SetValidPeriod(now.AddDays(-1), now.AddDays(1));
        var over = NewPack("pack.over", "car.o");
        over.SetValidPeriod(now.AddDays(-3), now.AddDays(-2));
        var always = NewPack("pack.always", "car.w");
        PurchasePacks.LoadAllFromCache();
        PurchasePacks.AddPack(sale);
        PurchasePacks.AddPack(over);
        PurchasePacks.AddPack(always);

        // A window running from a day ago to a day ahead is not valid at its exact start or its
        // exact end, so both bounds are excluded.
        Assert.False(sale.isValidOn(now.AddDays(-1)));
        Assert.False(sale.isValidOn(now.AddDays(1)));
        // The pack whose window ended two days ago is left out, while the pack with no window set
        // counts as valid.
        Assert.Equal(new[] { "pack.always", "pack.sale" }, PurchasePacks.GetAllValidPacks().Select(p => p.productID).OrderBy(s => s));
    }
}
