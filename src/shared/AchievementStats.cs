/*
 * Looks up achievements and counts how many of a trigger list's stat keys the player profile has
 * reached. It also decides whether a boss is defeated, from the profile's kill counts, the world's
 * global keys or the local player's unique keys. Biomes are mapped to progression stages, and a
 * stage counts as revealed once the boss sharing its value is defeated. Two caches hold state:
 * trigger key sets keyed by list instance, and defeat keys built per ZNetScene instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prirotra.Shared
{
  // The key set of each trigger list is cached, so it is built once per change rather than
  // every time the stats are counted.
  internal static class AchievementStats
  {
    /// <summary>
    /// Searches every list in order and returns the first achievement with a matching id, skipping
    /// null entries; null when no Achievements instance exists or nothing matches.
    /// </summary>
    internal static Achievement Find(string id)
    {
      if (Achievements.m_instance == null) return null;
      foreach (AchievementList list in Achievements.m_instance.m_achievementLists)
        foreach (Achievement achievement in list.m_achievements)
          if (achievement != null && achievement.m_id == id) return achievement;
      return null;
    }

    internal static PlayerProfile.PlayerStats StatsFor(Achievement achievement)
    {
      PlayerProfile profile = Game.instance?.GetPlayerProfile();
      if (profile == null || achievement == null) return null;
      // The difficulty requirement's numeric value indexes the profile's per-difficulty stats
      // array.
      return profile.m_playerStats[(int)achievement.m_difficultyRequirement];
    }

    /// <summary>
    /// Keyed by list reference; the int is the list's Count when its set was built, and a list is
    /// rebuilt only when its current Count differs from that.
    /// </summary>
    private static readonly Dictionary<object, KeyValuePair<int, HashSet<string>>> s_keys =
      new Dictionary<object, KeyValuePair<int, HashSet<string>>>();

    /// <summary>
    /// Duplicate stat names collapse into one key. A null list gets a fresh empty set that is not
    /// cached. Callers share the cached set.
    /// </summary>
    internal static HashSet<string> Keys(List<Achievement.DictStatRequirement> triggers)
    {
      if (triggers == null) return new HashSet<string>();
      KeyValuePair<int, HashSet<string>> cached;
      if (s_keys.TryGetValue(triggers, out cached) && cached.Key == triggers.Count) return cached.Value;
      var keys = new HashSet<string>();
      foreach (Achievement.DictStatRequirement stat in triggers) keys.Add(stat.m_stat);
      s_keys[triggers] = new KeyValuePair<int, HashSet<string>>(triggers.Count, keys);
      return keys;
    }

    /// <summary>
    /// Same caching as the other overload, for enemy stat triggers.
    /// </summary>
    internal static HashSet<string> Keys(List<Achievement.EnemyStatRequirement> triggers)
    {
      if (triggers == null) return new HashSet<string>();
      KeyValuePair<int, HashSet<string>> cached;
      if (s_keys.TryGetValue(triggers, out cached) && cached.Key == triggers.Count) return cached.Value;
      var keys = new HashSet<string>();
      foreach (Achievement.EnemyStatRequirement stat in triggers) keys.Add(stat.m_stat);
      s_keys[triggers] = new KeyValuePair<int, HashSet<string>>(triggers.Count, keys);
      return keys;
    }

    internal static bool Has(Dictionary<string, float> stats, string key)
    {
      float value;
      // A stat is reached only at 1 or more, so 0.5 or a missing key is not done, and a null
      // dictionary gives false.
      return stats != null && stats.TryGetValue(key, out value) && value >= 1f;
    }

    internal static int CountDone(HashSet<string> keys, Dictionary<string, float> stats)
    {
      int done = 0;
      // For keys {a, b, c} with a=1 and b=0.3, only a counts, giving 1.
      foreach (string key in keys) if (Has(stats, key)) done++;
      return done;
    }
  }

  internal static class BossProgress
  {
    /// <summary>
    /// Maps a Character's m_name to its m_defeatSetGlobalKey, valid only while s_keysScene is the
    /// current ZNetScene.
    /// </summary>
    private static Dictionary<string, string> s_defeatKeys;
    private static ZNetScene s_keysScene;

    // Enemy names of the eight bosses, in Boss order (None has none).
    private static readonly string[] EnemyNames =
      { null, "$enemy_eikthyr", "$enemy_gdking", "$enemy_bonemass", "$enemy_dragon",
        "$enemy_goblinking", "$enemy_seekerqueen", "$enemy_fader", "$enemy_frozenking_p3" };

    internal static string EnemyName(Boss boss)
    {
      // Indexes by enum value, so Boss.None yields null and a value outside 0 to 8 throws.
      return EnemyNames[(int)boss];
    }

    internal static bool IsDefeated(Boss boss)
    {
      if (boss == Boss.None) return true;
      string enemyName = EnemyName(boss);
      // Kill counts are checked before keys, so a boss killed in any profile stats counts even
      // when no defeat key is known.
      if (HasKilled(enemyName)) return true;
      string key = DefeatKey(enemyName);
      if (string.IsNullOrEmpty(key)) return false;
      // Either the world's global key or the local player's unique key is enough.
      return (ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(key))
          || (Player.m_localPlayer != null && Player.m_localPlayer.HaveUniqueKey(key));
    }

    // m_enemyStats is the profile's kill count per creature, kept by the game across saves.
    internal static bool HasKilled(string enemyName)
    {
      PlayerProfile profile = Game.instance?.GetPlayerProfile();
      if (profile == null) return false;
      // Every difficulty's stats are searched, so one kill at any difficulty returns true.
      foreach (PlayerProfile.PlayerStats stats in profile.m_playerStats)
      {
        if (stats?.m_enemyStats == null) continue;
        foreach (Dictionary<string, float> enemy in stats.m_enemyStats)
        {
          float kills;
          if (enemy != null && enemy.TryGetValue(enemyName, out kills) && kills > 0f) return true;
        }
      }
      return false;
    }

    // The key the game sets globally on first defeat, e.g. "defeated_dragon", from the
    // prefab's Character component.
    private static string DefeatKey(string enemyName)
    {
      if (ZNetScene.instance == null) return null;
      // The map is rebuilt whenever the scene instance changes, since its prefab list may differ.
      if (s_defeatKeys == null || s_keysScene != ZNetScene.instance)
      {
        s_defeatKeys = new Dictionary<string, string>();
        s_keysScene = ZNetScene.instance;
        foreach (GameObject prefab in ZNetScene.instance.m_prefabs)
        {
          Character character = prefab != null ? prefab.GetComponent<Character>() : null;
          // Prefabs sharing a name overwrite earlier entries, so the last one wins.
          if (character != null && !string.IsNullOrEmpty(character.m_defeatSetGlobalKey))
            s_defeatKeys[character.m_name] = character.m_defeatSetGlobalKey;
        }
      }
      string key;
      s_defeatKeys.TryGetValue(enemyName, out key);
      return key;
    }
  }

  internal static class Stages
  {
    internal static Boss RevealedBy(Stage stage)
    {
      // A plain value cast: Meadows (0) gives None and is always revealed, BlackForest (1) gives
      // Eikthyr, and DeepNorth (7) gives Fader; no stage maps to FrozenKing.
      return (Boss)stage;
    }

    internal static bool IsRevealed(Stage stage)
    {
      return BossProgress.IsDefeated(RevealedBy(stage));
    }

    // The stage a biome belongs to.
    internal static Stage FromBiome(Heightmap.Biome biome)
    {
      switch (biome)
      {
        case Heightmap.Biome.Meadows:      return Stage.Meadows;
        case Heightmap.Biome.BlackForest:  return Stage.BlackForest;
        case Heightmap.Biome.Swamp:
        // Ocean is grouped with the Swamp stage.
        case Heightmap.Biome.Ocean:        return Stage.Swamp;
        case Heightmap.Biome.Mountain:     return Stage.Mountain;
        case Heightmap.Biome.Plains:       return Stage.Plains;
        case Heightmap.Biome.Mistlands:    return Stage.Mistlands;
        case Heightmap.Biome.AshLands:     return Stage.Ashlands;
        // Every biome not listed, including None, falls to DeepNorth.
        default:                           return Stage.DeepNorth;
      }
    }

    // The earliest stage among the biomes set in a mask.
    internal static Stage Earliest(Heightmap.Biome biomes)
    {
      // Starting at DeepNorth means an empty mask returns DeepNorth; Meadows|Mountain gives
      // Meadows.
      var earliest = Stage.DeepNorth;
      foreach (Heightmap.Biome biome in System.Enum.GetValues(typeof(Heightmap.Biome)))
      {
        if (biome == Heightmap.Biome.None || biome == Heightmap.Biome.All) continue;
        // A value counts only when all its bits are in the mask.
        if ((biomes & biome) != biome) continue;
        Stage stage = FromBiome(biome);
        if (stage < earliest) earliest = stage;
      }
      return earliest;
    }

    internal static string BiomeName(Stage stage)
    {
      switch (stage)
      {
        case Stage.Meadows:     return "the Meadows";
        case Stage.BlackForest: return "the Black Forest";
        case Stage.Swamp:       return "the Swamp";
        case Stage.Mountain:    return "the Mountains";
        case Stage.Plains:      return "the Plains";
        case Stage.Mistlands:   return "the Mistlands";
        case Stage.Ashlands:    return "the Ashlands";
        // Any stage not listed reads as the Deep North.
        default:                return "the Deep North";
      }
    }
  }

  // The progression's stages, in the order their bosses are met; a stage's value is that of the
  // boss whose defeat reveals it (Stages.RevealedBy).
  internal enum Stage
  {
    Meadows,
    BlackForest,
    Swamp,
    Mountain,
    Plains,
    Mistlands,
    Ashlands,
    DeepNorth,
  }

  // The bosses in BossProgress.EnemyNames order, after None.
  internal enum Boss
  {
    None,
    Eikthyr,
    Elder,
    Bonemass,
    Moder,
    Yagluth,
    Queen,
    Fader,
    FrozenKing,
  }
}
