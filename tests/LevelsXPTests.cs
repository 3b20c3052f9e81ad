/*
 * Checks the experience thresholds in LevelsXP, and that server config decimals parse the same
 * under a comma-decimal culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Xunit;

public class LevelsXPTests : EngineTest
{
    [Fact]
    public void ExperienceTableStartsLevelsAndCountsAThresholdAsTheLevelBelow()
    {
        // ExpForLevel stops at level 100, so 150 also gives 7425000; LevelForExp treats reaching a
        // threshold exactly as the level below, so 1500 gives 1 and 1501 gives 2.
        Assert.Equal(0, LevelsXP.ExpForLevel(1));
        Assert.Equal(1500, LevelsXP.ExpForLevel(2));
        Assert.Equal(4500, LevelsXP.ExpForLevel(3));
        Assert.Equal(7425000, LevelsXP.ExpForLevel(100));
        Assert.Equal(7425000, LevelsXP.ExpForLevel(150));
        Assert.Equal(1, LevelsXP.LevelForExp(1500));
        Assert.Equal(2, LevelsXP.LevelForExp(1501));
        Assert.Equal(99, LevelsXP.LevelForExp(7425000));
        Assert.Equal(100, LevelsXP.LevelForExp(7425001));
    }

    [Fact]
    public void TheServersDecimalsReadTheSameOnADeviceWithACommaLocale()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so a culture-dependent parse of the config's decimal
        // would read a different value; finally restores the culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            LevelsXP.OnGetGameData(JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "GameConfigs.json"))));
            Assert.Equal(0.1f, LevelsXP.XP_TO_GOLD);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }
}
