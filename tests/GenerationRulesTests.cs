/*
 * Checks the symbol sequences a SequenceProducer expands from grammar rules. Each test loads the
 * main scene so that WorldBuilder holds theme 0's rules, then draws a fixed number of symbols from
 * a start symbol. The producer is driven by a seeded System.Random, by a logic state made from
 * flag names, or by no rng at all. Produce builds a producer and Take pulls symbols from it one
 * GetNextSymbol call at a time, while Runs reduces a sequence to the distinct lengths of its
 * unbroken runs of one symbol. The last test writes a rules file whose name carries a hash, points
 * the seed hook at that hash, and restores both afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GenerationRulesTests : TestHost
{
    /// <summary>The rules the main scene's WorldBuilder loaded.</summary>
    static GenerationRules WorldRules()
    {
        // The theme is set first and the rules are read only after the load, so every test starts
        // from the same theme's rules.
        ThemeInfo.SetTheme(0);
        SceneManager.LoadScene(GameManager.mainScene);
        return WorldBuilder.GetRules();
    }

    static List<string> Take(SequenceProducer producer, int count)
    {
        // Each element calls GetNextSymbol once, in order, so the producer advances count times;
        // ToList makes the calls happen now rather than lazily.
        return Enumerable.Range(0, count).Select(i => producer.GetNextSymbol()).ToList();
    }

    static List<string> Produce(GenerationRules rules, string axiom, System.Random rng, int state, int count)
    {
        return Take(new SequenceProducer(rules, axiom, rng, state), count);
    }

    /// <summary>The lengths that runs of symbol come in.</summary>
    static int[] Runs(List<string> symbols, string symbol)
    {
        // A matching symbol becomes 'x' and any other a space, so splitting on spaces leaves one
        // chunk per run; Straight, Straight, Bend, Straight gives "xx x", runs of 2 and 1,
        // returned sorted as {1, 2}.
        return new string(symbols.Select(s => s == symbol ? 'x' : ' ').ToArray())
            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Length).Distinct().OrderBy(r => r).ToArray();
    }

    [Fact]
    public void TheSameSeedGivesTheSameSymbolsAndTheLevelNeverRunsOut()
    {
        var rules = WorldRules();
        var symbols = Produce(rules, "Level", new System.Random(3), 0, 300);
        // A null would mean the expansion ran out, so all 300 draws from Level must be present.
        Assert.DoesNotContain(null, symbols);
        Assert.Equal(symbols, Produce(rules, "Level", new System.Random(3), 0, 300));
        // Changing only the seed must change at least one of the 300 symbols.
        Assert.NotEqual(symbols, Produce(rules, "Level", new System.Random(4), 0, 300));

        var producer = new SequenceProducer(rules, "Level", new System.Random(5), 0);
        Take(producer, 10);
        // After ten draws on seed 5, Reset with seed 3 must give the seed-3 sequence from its
        // first symbol, so Reset drops all earlier progress.
        producer.Reset("Level", new System.Random(3));
        Assert.Equal(symbols, Take(producer, 300));
    }

    [Fact]
    public void StateFlagsSwitchProductionsOnAndOff()
    {
        var rules = WorldRules();
        int snow = rules.GetLogicState(new[] { "snow" });
        // These flags add nothing to the state here, so it equals the unflagged state 0.
        Assert.Equal(0, rules.GetLogicState(new[] { "desert", "battle" }));
        Assert.Contains("Bumps", Produce(rules, "Level", new System.Random(1), 0, 200));
        // Same seed and count, only the state differs, so the missing Bumps comes from the snow
        // flag switching that production off.
        Assert.DoesNotContain("Bumps", Produce(rules, "Level", new System.Random(1), snow, 200));

        // Without an rng the first production the theme's flags allow is taken.
        var props = WorldBuilder.GetPropRules();
        var landmarks = ThemeInfoSet.instance.data.Select(theme =>
            new SequenceProducer(props, "Landmark", null, props.GetLogicState(theme.stateFlags)).GetNextSymbol());
        // One landmark per theme, in the theme set's order.
        Assert.Equal(new[] { "Tree", "Cactus", "SnowTree", "Rock" }, landmarks);

        // A rule with no allowed production expands to nothing.
        var filters = GenerationRules.FromResource("Common/VertexFilters/filter_rules");
        Assert.Null(new SequenceProducer(filters, "Road", null, 0).GetNextSymbol());
    }

    [Fact]
    public void CountsStayWithinTheirRanges()
    {
        var rules = WorldRules();
        int snow = rules.GetLogicState(new[] { "snow" });
        // Snow: Straight{1,3} then a Bend, over and over.
        Assert.Equal(new[] { 1, 2, 3 }, Runs(Produce(rules, "Level", new System.Random(9), snow, 600), "Straight"));
        // Without an rng each symbol comes its minimum count.
        Assert.Equal(new[] { "Straight", "Curve", "Straight", "Curve" }, Produce(rules, "Level", null, snow, 4));
    }

    [Fact]
    public void AReplaysRulesHashPicksItsOwnRulesElseTheCurrentOnes()
    {
        var current = WorldRules();
        Assert.Equal(current.hash, GenerationRules.FromResource("Game/rules", current.hash).hash);
        // A hash with no rules file of its own falls back to the current rules.
        Assert.Equal(current.hash, GenerationRules.FromResource("Game/rules", "00000000").hash);

        string old = Path.Combine(AppContext.BaseDirectory, "Resources", "Game", "rules_0badf00d.txt");
        // The file's single rule makes Level expand to Straight followed by Level again, so it
        // yields Straight without end.
        File.WriteAllText(old, "Level : Straight Level\n");
        Action hook = WorldBuilder.GetRNGSeed;
        try
        {
            // The hook sets rulesHash instead of making a seed, so the scene load below asks for
            // the rules named by that hash.
            WorldBuilder.GetRNGSeed = () => WorldBuilder.rulesHash = "0badf00d";
            SceneManager.LoadScene(GameManager.mainScene);
            var rules = WorldBuilder.GetRules();
            Assert.NotEqual(current.hash, rules.hash);
            Assert.Equal(Enumerable.Repeat("Straight", 20), Produce(rules, "Level", new System.Random(1), 0, 20));
        }
        finally
        {
            // The hook, the hash and the file are restored in finally, so later tests load the
            // current rules even when an assertion fails.
            WorldBuilder.GetRNGSeed = hook;
            WorldBuilder.rulesHash = null;
            File.Delete(old);
        }
    }
}
