/*
 * Calls game classes directly inside the test process rather than through the player: the saved
 * profile, the weighted choice of a mechanic per level, block placement on the planet, fruit
 * reward bands and tree level lookup. Random picks are repeated 20 or 200 times so that a rule
 * that only holds by chance would likely fail. The profile test points UNITY_PERSISTENT_DATA_PATH
 * at a fresh folder so the second UserPassport sees only what the first one saved.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The rules that the round, the tree and the saved progress rest on, on the shipped data.</summary>
public class RulesTests
{
    [Fact]
    public void ProgressIsKeptAcrossANewPassport()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Play.NewData());
        var first = new UserPassport();
        Assert.Equal(10, first.Cry.Value);
        Assert.Equal("bebe", first.PersonageSelected.Value);
        first.Cry.Value = 42;
        first.PersonageSelected.ChangeValue("panda");
        // Setting 30 and then 12 must keep 30, since a lower best score is not stored.
        first.BestScore = 30;
        first.BestScore = 12;
        first.TreeLevel = 2;
        first.TreeWaterings = 1;
        first.LastWatering = new JsonableDateTime(new DateTime(2026, 5, 4, 3, 2, 1));
        first.IsJoinedUs = true;
        first.Sound = false;

        var second = new UserPassport();
        Assert.Equal(42, second.Cry.Value);
        Assert.Equal("panda", second.PersonageSelected.Value);
        Assert.Equal(30, second.BestScore);
        Assert.Equal(2, second.TreeLevel);
        Assert.Equal(1, second.TreeWaterings);
        Assert.Equal(new DateTime(2026, 5, 4, 3, 2, 1), second.LastWatering.ToSystemDateTime());
        Assert.True(second.IsBought("fox"));
        Assert.True(second.Music);
        Assert.False(second.Sound);
        // Selecting panda does not buy it, while fox counts as bought though it was never bought
        // here.
        Assert.False(second.IsBought("panda"));
    }

    [Fact]
    public void WeightsPickTheMechanicAndAComplicationPastTheLastLevelUsesTheLast()
    {
        // Each level holds one nonzero weight, at index 0, 3 and 5; the 0.5 shows that weights
        // need not add up to 1. Level 7 is past the last level, so it uses the last one and gives
        // 5.
        var parameters = JsonUtility.FromJson<ComplicationParameters>(
            "{\"levels\":[{\"Mechanic0\":[1,0,0,0,0,0]},{\"Mechanic0\":[0,0,0,0.5,0,0]},{\"Mechanic0\":[0,0,0,0,0,1]}]}");
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(0, parameters.GetMechanikId(0));
            Assert.Equal(3, parameters.GetMechanikId(1));
            Assert.Equal(5, parameters.GetMechanikId(7));
        }
    }

    [Fact]
    public void PlanetRulesPlaceBlocksByTheCharactersComplication()
    {
        PlanetRules.Init("bebe");
        bool addNext = false;
        for (int i = 0; i < 20; i++)
            Assert.Equal(Vector3.forward, PlanetRules.GetNewPosition(ElementType.Earth, 0, ref addNext));
        Assert.False(addNext);
        Assert.Equal(Vector3.forward, PlanetRules.GetNewPosition(ElementType.Coin, 3, ref addNext));

        bool sawStep = false, sawSide = false;
        for (int i = 0; i < 200; i++)
        {
            addNext = false;
            Vector3 offset = PlanetRules.GetNewPosition(ElementType.Earth, 3, ref addNext);
            // addNext is set exactly when the block steps one unit up or down in y; over 200 tries
            // both a step and a sideways shift must occur.
            Assert.Equal(Math.Abs(offset.y) == 1, addNext);
            sawStep |= addNext;
            sawSide |= offset.x != 0;
        }
        Assert.True(sawStep && sawSide);
    }

    [Fact]
    public void FruitChancesPickTheirBand()
    {
        var fruits = Resources.Load<FruitParameters>("FruitParameters");
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(1, fruits.GetFruit(1, 0, 0).Amount);
            Assert.Equal(5, fruits.GetFruit(0, 4, 0).Amount);
            Assert.Equal(20, fruits.GetFruit(0, 0, 0.5f).Amount);
        }
    }

    [Fact]
    public void TreeLevelsAreFoundByNumberAndTheLastHasNoNext()
    {
        var tree = Resources.Load<TreeParameters>("TreeParameters");
        Assert.Equal(2, tree.GetLevel(2).Level);
        Assert.Equal(2, tree.NextLevel(1).Level);
        Assert.Equal(3, tree.NextLevel(1).Waterings);
        // Level 3 is the last, so its next level has 0 waterings and no chances, and the unknown
        // level 9 also has no chances.
        Assert.Equal(0, tree.NextLevel(3).Waterings);
        Assert.Null(tree.NextLevel(3).Chances);
        Assert.Null(tree.GetLevel(9).Chances);
    }
}
