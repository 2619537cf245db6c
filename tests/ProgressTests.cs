/*
 * These tests build minimal game singletons (Game.instance, ZNetScene.instance,
 * ZoneSystem.instance, Player.m_localPlayer) and check how AchievementStats, BossProgress and
 * Stages read progress from them. NewGame replaces the statics and hands back the Hard stats
 * object, which the tests then fill in so each lookup sees the change. Order inside a test
 * matters: setting Achievements.m_instance or Game.instance to null turns the matching lookups
 * into null results.
 */
using System.Collections.Generic;
using Prirotra.Shared;
using UnityEngine;
using Xunit;

public class ProgressTests
{
  // A game with a profile, a player and no keys; the stats of difficulty Hard are returned.
  private static PlayerProfile.PlayerStats NewGame()
  {
    Game.instance = new Game { m_playerProfile = new PlayerProfile() };
    ZNetScene.instance = new ZNetScene();
    ZoneSystem.instance = new ZoneSystem();
    Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
    // The Hard enum value, cast to int, indexes the profile's stats list; callers add kills to
    // this same object.
    return Game.instance.m_playerProfile.m_playerStats[(int)Achievement.Difficulty.Hard];
  }

  private static void AddBossPrefab(string name, string key)
  {
    var boss = new GameObject(name).AddComponent<Character>();
    boss.m_name = name;
    boss.m_defeatSetGlobalKey = key;
    ZNetScene.instance.m_prefabs.Add(boss.gameObject);
  }

  [Fact]
  public void ReadsAchievements()
  {
    PlayerProfile.PlayerStats hard = NewGame();
    var hunt = new Achievement { m_id = "hunt", m_difficultyRequirement = Achievement.Difficulty.Hard };
    Achievements.m_instance = new Achievements();
    // A null entry and a second list check that Find skips nulls and searches every list.
    Achievements.m_instance.m_achievementLists.Add(new AchievementList { m_achievements = { new Achievement { m_id = "walk" }, null } });
    Achievements.m_instance.m_achievementLists.Add(new AchievementList { m_achievements = { hunt } });
    Assert.Same(hunt, AchievementStats.Find("hunt"));
    Assert.Null(AchievementStats.Find("swim"));
    // StatsFor picks the stats by the achievement's difficulty requirement, here Hard.
    Assert.Same(hard, AchievementStats.StatsFor(hunt));
    Achievements.m_instance = null;
    Assert.Null(AchievementStats.Find("hunt"));
    Game.instance = null;
    Assert.Null(AchievementStats.StatsFor(hunt));

    // Keys are built once per list, and again when its count changes.
    var dict = new List<Achievement.DictStatRequirement> { new Achievement.DictStatRequirement { m_stat = "a" } };
    HashSet<string> keys = AchievementStats.Keys(dict);
    // Assert.Same means the set is cached per list rather than rebuilt on each call.
    Assert.Same(keys, AchievementStats.Keys(dict));
    dict.Add(new Achievement.DictStatRequirement { m_stat = "b" });
    // The count went from 1 to 2, so a fresh set holding both stats is expected.
    Assert.Equal(new[] { "a", "b" }, AchievementStats.Keys(dict));
    var enemy = new List<Achievement.EnemyStatRequirement> { new Achievement.EnemyStatRequirement { m_stat = "c" } };
    keys = AchievementStats.Keys(enemy);
    Assert.Same(keys, AchievementStats.Keys(enemy));
    enemy.Add(new Achievement.EnemyStatRequirement { m_stat = "d" });
    Assert.Equal(new[] { "c", "d" }, AchievementStats.Keys(enemy));

    // Done needs a value of 1 or more.
    var stats = new Dictionary<string, float> { { "a", 1f }, { "b", 0.5f }, { "d", 3f } };
    Assert.True(AchievementStats.Has(stats, "a"));
    Assert.False(AchievementStats.Has(stats, "b"));
    Assert.False(AchievementStats.Has(null, "a"));
    // "a" at 1 and "d" at 3 count; "b" at 0.5 is below 1 and "c" is missing, giving 2.
    Assert.Equal(2, AchievementStats.CountDone(new HashSet<string> { "a", "b", "c", "d" }, stats));
  }

  [Fact]
  public void TellsDefeatedBosses()
  {
    Game.instance = null;
    ZNetScene.instance = null;
    // Boss.None counts as defeated even with no game.
    Assert.True(BossProgress.IsDefeated(Boss.None));
    Assert.False(BossProgress.IsDefeated(Boss.Eikthyr));  // no game at all

    PlayerProfile.PlayerStats hard = NewGame();
    // A null entry at the front shifts Hard's stats one place; the boss checks below still expect
    // to find its kills.
    Game.instance.m_playerProfile.m_playerStats.Insert(0, null);
    // The scene's prefabs are read once per scene.
    AddBossPrefab("$enemy_bonemass", "defeated_bonemass");
    AddBossPrefab("$enemy_dragon", "defeated_dragon");
    hard.m_enemyStats.Add(new Dictionary<string, float> { { "$enemy_eikthyr", 0f } });
    hard.m_enemyStats.Add(new Dictionary<string, float> { { "$enemy_gdking", 1f } });
    Assert.Equal("$enemy_gdking", BossProgress.EnemyName(Boss.Elder));
    // The kill count for Elder is 1, enough for a defeat, while Eikthyr's 0 is not.
    Assert.True(BossProgress.IsDefeated(Boss.Elder));      // a kill
    Assert.False(BossProgress.IsDefeated(Boss.Eikthyr));   // none

    Assert.False(BossProgress.IsDefeated(Boss.Bonemass));
    // The key matches the Bonemass prefab's m_defeatSetGlobalKey, so no kill is needed.
    ZoneSystem.instance.SetGlobalKey("defeated_bonemass");
    Assert.True(BossProgress.IsDefeated(Boss.Bonemass));   // the global key
    Player.m_localPlayer.AddUniqueKey("defeated_dragon");
    Assert.True(BossProgress.IsDefeated(Boss.Moder));      // the player's key
    Assert.False(BossProgress.IsDefeated(Boss.Yagluth));   // no key at all
  }

  [Fact]
  public void PlacesBiomesInStages()
  {
    Assert.Equal(Stage.Swamp, Stages.FromBiome(Heightmap.Biome.Ocean));
    Assert.Equal(Stage.Ashlands, Stages.FromBiome(Heightmap.Biome.AshLands));
    Assert.Equal(Stage.DeepNorth, Stages.FromBiome(Heightmap.Biome.DeepNorth));
    // Of Plains, Ocean and Mountain, Ocean maps to Swamp, the earliest stage.
    Assert.Equal(Stage.Swamp, Stages.Earliest(Heightmap.Biome.Plains | Heightmap.Biome.Ocean | Heightmap.Biome.Mountain));
    // With no biome flag set, the result is DeepNorth.
    Assert.Equal(Stage.DeepNorth, Stages.Earliest(Heightmap.Biome.None));
    Assert.Equal("the Mountains", Stages.BiomeName(Stage.Mountain));

    PlayerProfile.PlayerStats hard = NewGame();
    // Meadows needs no kill; BlackForest shows only after an Eikthyr kill of 1 is recorded.
    Assert.True(Stages.IsRevealed(Stage.Meadows));
    Assert.False(Stages.IsRevealed(Stage.BlackForest));
    hard.m_enemyStats.Add(new Dictionary<string, float> { { "$enemy_eikthyr", 1f } });
    Assert.True(Stages.IsRevealed(Stage.BlackForest));
    Assert.False(Stages.IsRevealed(Stage.Swamp));
  }
}
