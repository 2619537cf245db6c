// Stand-in for Valheim's game code (assembly_valheim, global namespace): the members src/shared
// and the example use, holding the game's state plainly, and InventoryScreen, which builds the
// inventory screen in code where the game loads it from its scene. Not Valheim.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryGui : MonoBehaviour
{
  public GameObject m_trophiesPanel;
  public RectTransform m_trophieListRoot;
  public Scrollbar m_trophyListScroll;
  public float m_trophieListSpace = 120f;
  public GameObject m_trophieElementPrefab;
  public RectTransform m_achievementsPanel;

  public void OnOpenTrophies() { m_trophiesPanel.SetActive(true); }
  public void OnCloseTrophies() { m_trophiesPanel.SetActive(false); }
}

// The inventory screen as far as InventoryWindow looks at it: a button row without a layout
// group (Skills, Trophies, Texts), the hidden Trophies panel and the shown achievements panel
// under the InventoryGui, and the trophy element prefab outside it.
public static class InventoryScreen
{
  public static InventoryGui Build()
  {
    Localization.instance.AddWord("inventory_trophies", "Trophies");
    var gui = New("InventoryGui", null, 0, 0, 1920, 1080).AddComponent<InventoryGui>();

    Transform row = New("TabsButtons", gui.transform, 0, -400, 400, 64).transform;
    NewButton("Skills", row, -80, null, null);
    NewButton("Trophies", row, 0, gui, "OnOpenTrophies");
    NewButton("Texts", row, 80, null, null);

    GameObject panel = New("TrophiesFrame", gui.transform, 0, 0, 900, 700);
    panel.AddComponent<UIGroupHandler>();
    panel.SetActive(false);
    NewText("topic", panel.transform, Localization.instance.Localize("$inventory_trophies"), Color.white)
      .gameObject.AddComponent<Localize>();
    NewButton("Closebutton", panel.transform, 400, gui, "OnCloseTrophies");
    Transform trophies = New("Trophies", panel.transform, 0, 0, 800, 600).transform;
    gui.m_trophiesPanel = panel;
    gui.m_trophieListRoot = (RectTransform)New("TrophyList", trophies, 0, 0, 800, 600).transform;
    gui.m_trophyListScroll = New("TrophyListScroll", trophies, 400, 0, 20, 600).AddComponent<Scrollbar>();
    gui.m_trophyListScroll.value = 0.4f;
    gui.m_achievementsPanel = (RectTransform)New("AchievementsFrame", gui.transform, 0, 0, 900, 700).transform;

    GameObject element = New("TrophyElement", null, 0, 0, 110, 110);
    New("icon_bkg", element.transform, 0, 0, 64, 64);
    New("icon", element.transform.Find("icon_bkg"), 0, 0, 60, 60).AddComponent<Image>();
    NewText("name", element.transform, "", new Color(1f, 0.8f, 0.3f, 1f));
    NewText("description", element.transform, "", new Color(0.9f, 0.9f, 0.9f, 1f));
    gui.m_trophieElementPrefab = element;
    // The game has filled the list with trophies already.
    Object.Instantiate(element, gui.m_trophieListRoot);
    Object.Instantiate(element, gui.m_trophieListRoot);
    return gui;
  }

  private static GameObject New(string name, Transform parent, float x, float y, float width, float height)
  {
    var obj = new GameObject(name, typeof(RectTransform));
    var rect = (RectTransform)obj.transform;
    rect.anchoredPosition = new Vector2(x, y);
    rect.sizeDelta = new Vector2(width, height);
    rect.SetParent(parent);
    return obj;
  }

  private static TMP_Text NewText(string name, Transform parent, string text, Color color)
  {
    var label = New(name, parent, 0, 0, 100, 30).AddComponent<TextMeshProUGUI>();
    label.text = text;
    label.color = color;
    return label;
  }

  private static void NewButton(string name, Transform parent, float x, Object target, string method)
  {
    GameObject obj = New(name, parent, x, 0, 64, 64);
    var button = obj.AddComponent<Button>();
    obj.AddComponent<UITooltip>();
    New("Image", obj.transform, 0, 0, 48, 48).AddComponent<Image>();
    if (method != null) button.onClick.AddPersistentListener(target, method);
  }
}

// Replaces each $word it knows with its translation.
public class Localization
{
  public static Localization instance = new Localization();
  private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

  public void AddWord(string key, string value) { m_translations[key] = value; }

  public string Localize(string text)
  {
    return Regex.Replace(text, @"\$(\w+)", match =>
    {
      string word;
      return m_translations.TryGetValue(match.Groups[1].Value, out word) ? word : match.Value;
    });
  }
}

public class Localize : MonoBehaviour
{
}

/// <summary>
/// This component is empty in this stub. In the game it manages which group of UI elements has
/// gamepad focus.
/// </summary>
public class UIGroupHandler : MonoBehaviour
{
}

public class UITooltip : MonoBehaviour
{
  public string m_topic;
  public string m_text;

  public void Set(string topic, string text)
  {
    m_topic = topic;
    m_text = text;
  }
}

// The input device: a key or button is down from Press until Reset.
public static class ZInput
{
  private static readonly HashSet<string> s_down = new HashSet<string>();

  public static void Press(string button) { s_down.Add(button); }
  public static void Reset() { s_down.Clear(); }
  /// <summary>
  /// In this stub a press stays down until Reset, so these return true on every call until then.
  /// The game's GetButtonDown and GetKeyDown report a press only in the frame it happens.
  /// </summary>
  public static bool GetButtonDown(string name) { return s_down.Contains(name); }
  public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key.ToString()); }
}

public class Character : MonoBehaviour
{
  public string m_name;
  public string m_defeatSetGlobalKey;
}

public class Player : Character
{
  public static Player m_localPlayer;
  private readonly HashSet<string> m_uniques = new HashSet<string>();

  public void AddUniqueKey(string name) { m_uniques.Add(name); }
  public bool HaveUniqueKey(string name) { return m_uniques.Contains(name); }
}

public struct Vector2i
{
  public int x, y;
  public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class ObjectDB
{
  public static ObjectDB instance;
  public List<GameObject> m_items = new List<GameObject>();
}

public class ItemDrop : MonoBehaviour
{
  public ItemData m_itemData = new ItemData();

  public class ItemData
  {
    public enum ItemType { Material, Trophy }

    public SharedData m_shared = new SharedData();

    public class SharedData
    {
      public ItemType m_itemType;
      public Vector2i m_trophyPos;
    }
  }
}

public class Achievements
{
  public static Achievements m_instance;
  public List<AchievementList> m_achievementLists = new List<AchievementList>();
}

public class AchievementList
{
  public List<Achievement> m_achievements = new List<Achievement>();
}

public class Achievement
{
  public enum Difficulty { Normal, Hard }

  public string m_id;
  public Difficulty m_difficultyRequirement;
  public List<EnemyStatRequirement> m_enemyStatRequirements = new List<EnemyStatRequirement>();

  public class DictStatRequirement
  {
    public string m_stat;
  }

  public class EnemyStatRequirement
  {
    public string m_stat;
  }
}

public class Game
{
  public static Game instance;
  public PlayerProfile m_playerProfile;

  public PlayerProfile GetPlayerProfile() { return m_playerProfile; }
}

// One PlayerStats per Achievement.Difficulty.
public class PlayerProfile
{
  public List<PlayerStats> m_playerStats = new List<PlayerStats>();

  public PlayerProfile()
  {
    foreach (object difficulty in System.Enum.GetValues(typeof(Achievement.Difficulty)))
      m_playerStats.Add(new PlayerStats());
  }

  public class PlayerStats
  {
    // Kill counts per creature name.
    public List<Dictionary<string, float>> m_enemyStats = new List<Dictionary<string, float>>();
  }
}

public class ZNetScene
{
  public static ZNetScene instance;
  public List<GameObject> m_prefabs = new List<GameObject>();
}

public class ZoneSystem
{
  public static ZoneSystem instance;
  private readonly HashSet<string> m_globalKeys = new HashSet<string>();

  public void SetGlobalKey(string name) { m_globalKeys.Add(name); }
  public bool GetGlobalKey(string name) { return m_globalKeys.Contains(name); }
}

public class Heightmap
{
  [System.Flags]
  public enum Biome
  {
    None = 0, Meadows = 1, Swamp = 2, Mountain = 4, BlackForest = 8, Plains = 16, AshLands = 32,
    DeepNorth = 64, Ocean = 256, Mistlands = 512, All = 895,
  }
}
