// The game's part played through the stand-ins in stubs/, a mod's part through src/shared: a
// window that lists the progression's stages, opened and closed as a player would.
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using Prirotra.Shared;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal static class Program
{
  private static Sprite s_icon;

  private static void Main()
  {
    // The game: a player, trophies in four columns, Eikthyr slain, Bonemass's defeat key set
    // globally, an achievement for slaying four bosses, and the inventory screen.
    Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
    ObjectDB.instance = new ObjectDB();
    for (int x = 0; x < 4; x++)
    {
      var trophy = new GameObject("Trophy" + x).AddComponent<ItemDrop>();
      trophy.m_itemData.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Trophy;
      trophy.m_itemData.m_shared.m_trophyPos = new Vector2i(x, 0);
      ObjectDB.instance.m_items.Add(trophy.gameObject);
    }
    Game.instance = new Game { m_playerProfile = new PlayerProfile() };
    Game.instance.m_playerProfile.m_playerStats[0].m_enemyStats.Add(new Dictionary<string, float> { { "$enemy_eikthyr", 1f } });
    ZNetScene.instance = new ZNetScene();
    var bonemass = new GameObject("Bonemass").AddComponent<Character>();
    bonemass.m_name = "$enemy_bonemass";
    bonemass.m_defeatSetGlobalKey = "defeated_bonemass";
    ZNetScene.instance.m_prefabs.Add(bonemass.gameObject);
    ZoneSystem.instance = new ZoneSystem();
    ZoneSystem.instance.SetGlobalKey("defeated_bonemass");
    var hunter = new Achievement { m_id = "boss_hunter" };
    foreach (string boss in new[] { "$enemy_eikthyr", "$enemy_gdking", "$enemy_bonemass", "$enemy_dragon" })
      hunter.m_enemyStatRequirements.Add(new Achievement.EnemyStatRequirement { m_stat = boss });
    Achievements.m_instance = new Achievements();
    Achievements.m_instance.m_achievementLists.Add(new AchievementList { m_achievements = { hunter } });
    InventoryGui gui = InventoryScreen.Build();

    // The mod: a trophy cup for an icon, and the window.
    s_icon = ShapeIcon.Create("progress", (x, y) =>
      ShapeIcon.Ellipse(x, y, 64, 80, 40, 36) || ShapeIcon.Trapezoid(x, y, 12, 50, 36, 92, 58, 70));
    var window = new InventoryWindow("progress", "Progress", "The bosses of each biome", () => s_icon, Fill);
    window.Create(gui, new ManualLogSource("example"));

    // The player clicks the new button.
    gui.transform.Find("TabsButtons/progress_Button").GetComponent<Button>().onClick.Invoke();
    Transform panel = gui.transform.Find("progress_InventoryWindow");
    Console.WriteLine(panel.Find("topic").GetComponent<TMP_Text>().text);
    Color normal = gui.m_trophieElementPrefab.transform.Find("name").GetComponent<TMP_Text>().color;
    foreach (Transform slot in panel.Find("Trophies/TrophyList"))
    {
      if (!slot.gameObject.activeSelf) continue;
      Vector2 at = ((RectTransform)slot).anchoredPosition;
      TMP_Text name = slot.Find("name").GetComponent<TMP_Text>();
      Console.WriteLine("  (" + at.x + ", " + at.y + ") " + name.text + ": " + slot.Find("description").GetComponent<TMP_Text>().text
        + (name.color.Equals(normal) ? "" : " [greyed]"));
    }

    // And presses Escape.
    ZInput.Press(KeyCode.Escape.ToString());
    Console.WriteLine("Escape handled: " + window.HandleEscape() + "; still open: " + window.IsOpen);
  }

  // One entry per stage: done when its own boss is defeated, missing when the stage is revealed.
  private static string Fill(List<WindowEntry> entries)
  {
    foreach (Stage stage in Enum.GetValues(typeof(Stage)))
    {
      var boss = (Boss)(stage + 1); // a stage's own boss reveals the next one
      EntryState state = BossProgress.IsDefeated(boss) ? EntryState.Done
        : Stages.IsRevealed(stage) ? EntryState.Missing : EntryState.Hidden;
      entries.Add(new WindowEntry { Icon = s_icon, Name = Stages.BiomeName(stage), Description = "Boss: " + boss, State = state });
    }
    Achievement hunter = AchievementStats.Find("boss_hunter");
    HashSet<string> keys = AchievementStats.Keys(hunter.m_enemyStatRequirements);
    int done = AchievementStats.CountDone(keys, AchievementStats.StatsFor(hunter).m_enemyStats[0]);
    return "Progress: " + done + " of " + keys.Count + " bosses slain";
  }
}
