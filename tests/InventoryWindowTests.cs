/*
 * Tests InventoryWindow against the stubbed inventory screen. Each test builds a fresh screen with
 * Screen and creates one or more windows through Window. It then clicks buttons by invoking their
 * onClick events and reads back the hierarchy, texts, colours and positions. The local player,
 * ObjectDB and ZInput are static and shared by every test, so Screen sets the first two up again
 * each time, and Closes clears the keys it presses. Logged captures Console.Out because the stub
 * log source writes its warnings there.
 */
using System.Collections.Generic;
using BepInEx.Logging;
using Prirotra.Shared;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryWindowTests
{
  /// <summary>
  /// A single 1×1 sprite shared by every entry and window, so Assert.Same can tell that the
  /// button's image got exactly the sprite from the icon callback.
  /// </summary>
  private static readonly Sprite Icon = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), Vector2.zero, 100f);
  /// <summary>
  /// The colour the tests expect on the name of a Missing entry.
  /// </summary>
  private static readonly Color Grey = new Color(0.55f, 0.55f, 0.55f, 1f);

  // The inventory screen, a player, and trophies in three columns.
  private static InventoryGui Screen()
  {
    Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
    ObjectDB.instance = new ObjectDB();
    // Columns listed as 0, 2, 1 still span three columns, which is why OpensAndListsItsEntries
    // sees its fourth entry wrap to a new row.
    foreach (int x in new[] { 0, 2, 1 })
    {
      var item = new GameObject("Trophy" + x).AddComponent<ItemDrop>();
      item.m_itemData.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Trophy;
      item.m_itemData.m_shared.m_trophyPos = new Vector2i(x, 0);
      ObjectDB.instance.m_items.Add(item.gameObject);
    }
    return InventoryScreen.Build();
  }

  private static InventoryWindow Window(string id, List<WindowEntry> entries, System.Func<string> title = null)
  {
    // The fill callback appends the given list's current contents on each call and returns title's
    // value, or null when no title is given; entries is captured by reference, so changing it
    // after Create changes what the next opening lists.
    return new InventoryWindow(id, "Quests", "What is left to do", () => Icon, list => { list.AddRange(entries); return title?.Invoke(); });
  }

  // What the log source wrote while action ran.
  private static string Logged(System.Func<bool> action, bool expected)
  {
    var output = new System.IO.StringWriter();
    System.IO.TextWriter old = System.Console.Out;
    // The stub ManualLogSource writes to the console, so capturing Console.Out is how warnings are
    // read; the finally restores it even when the assertion on action's result fails.
    System.Console.SetOut(output);
    try { Assert.Equal(expected, action()); }
    finally { System.Console.SetOut(old); }
    return output.ToString();
  }

  private static readonly ManualLogSource Log = new ManualLogSource("test");
  /// <summary>
  /// The x of a named child of row, such as a button in the tab row.
  /// </summary>
  private static float X(Transform row, string name) { return ((RectTransform)row.Find(name)).anchoredPosition.x; }

  [Fact]
  public void AddsAWindowAndItsButton()
  {
    InventoryGui gui = Screen();
    // On the stock screen Create returns true and logs nothing.
    Assert.Equal("", Logged(() => Window("q", new List<WindowEntry>()).Create(gui, Log), true));

    Transform panel = gui.transform.Find("q_InventoryWindow");
    Assert.False(panel.gameObject.activeSelf);
    // The window's list starts empty, although the game's own list holds two trophies from
    // InventoryScreen.Build.
    Assert.Equal(0, panel.Find("Trophies/TrophyList").childCount);
    Assert.Empty(panel.GetComponentsInChildren<UIGroupHandler>(true));
    Transform title = panel.Find("topic");
    Assert.Equal("Quests", title.GetComponent<TMP_Text>().text);
    // The title is set as given and gets no Localize component.
    Assert.Null(title.GetComponent<Localize>());

    Transform row = gui.transform.Find("TabsButtons");
    Transform button = row.Find("q_Button");
    // The new button sits right after the Trophies button.
    Assert.Equal(row.Find("Trophies").GetSiblingIndex() + 1, button.GetSiblingIndex());
    Assert.Equal("Quests", button.GetComponent<UITooltip>().m_topic);
    Assert.Equal("What is left to do", button.GetComponent<UITooltip>().m_text);
    Image icon = button.Find("Image").GetComponent<Image>();
    Assert.Same(Icon, icon.sprite);
    Assert.True(icon.preserveAspect);
    // Four buttons spread around the row's centre.
    Assert.Equal(new[] { -120f, -40f, 40f, 120f }, new[] { X(row, "Skills"), X(row, "Trophies"), X(row, "q_Button"), X(row, "Texts") });

    // The game's own panel and button are untouched.
    Assert.Equal(2, gui.m_trophieListRoot.childCount);
    Assert.NotNull(gui.m_trophiesPanel.GetComponent<UIGroupHandler>());
    Assert.NotNull(gui.m_trophiesPanel.transform.Find("topic").GetComponent<Localize>());
    // Clicking the game's own button runs its persistent OnOpenTrophies call and opens only the
    // game's panel.
    row.Find("Trophies").GetComponent<Button>().onClick.Invoke();
    Assert.True(gui.m_trophiesPanel.activeSelf);
    Assert.False(panel.gameObject.activeSelf);
  }

  [Fact]
  public void AddingToOtherScreens()
  {
    // A row with a layout group is left where it is.
    InventoryGui gui = Screen();
    Transform row = gui.transform.Find("TabsButtons");
    row.gameObject.AddComponent<HorizontalLayoutGroup>();
    Assert.True(Window("q", new List<WindowEntry>()).Create(gui, Log));
    // With a layout group the existing buttons keep -80, 0, 80, and the new button stays at 0, the
    // x of the Trophies button.
    Assert.Equal(new[] { -80f, 0f, 0f, 80f }, new[] { X(row, "Skills"), X(row, "Trophies"), X(row, "q_Button"), X(row, "Texts") });

    // No Trophies button: the window stays, without a button.
    gui = Screen();
    row = gui.transform.Find("TabsButtons");
    // Destroy in the stubs unparents at once, so the row holds only Skills and Texts when Create
    // runs.
    Object.Destroy(row.Find("Trophies").gameObject);
    Assert.Contains("Couldn't find the Trophies button", Logged(() => Window("q", new List<WindowEntry>()).Create(gui, Log), true));
    Assert.NotNull(gui.transform.Find("q_InventoryWindow"));
    Assert.Equal(2, row.childCount);

    // A screen on which Create throws: false, and no panel left.
    gui = Screen();
    // A list root with no parent, outside the Trophies panel, makes Create fail; it then logs,
    // returns false and leaves no q_InventoryWindow behind.
    gui.m_trophieListRoot = (RectTransform)new GameObject("Elsewhere", typeof(RectTransform)).transform;
    Assert.Contains("Couldn't add the Quests window", Logged(() => Window("q", new List<WindowEntry>()).Create(gui, Log), false));
    Assert.Null(gui.transform.Find("q_InventoryWindow"));
  }

  [Fact]
  public void OpensAndListsItsEntries()
  {
    InventoryGui gui = Screen();
    // Slots 400 apart make the positions and heights below easy to read.
    gui.m_trophieListSpace = 400f;
    var entries = new List<WindowEntry>
    {
      new WindowEntry { Icon = Icon, Name = "Eikthyr", Description = "Slain", State = EntryState.Done },
      new WindowEntry { Icon = Icon, Name = "The Elder", Description = "Waits", State = EntryState.Missing },
      new WindowEntry { Icon = Icon, Name = "Bonemass", Description = "Secret", State = EntryState.Hidden },
      new WindowEntry { Icon = Icon, Name = "Moder", Description = "Slain", State = EntryState.Done },
    };
    string title = "2 of 4";
    Assert.True(Window("q", entries, () => title).Create(gui, Log));
    Transform row = gui.transform.Find("TabsButtons");
    // The game's panel is opened first to check that opening the window closes it again.
    row.Find("Trophies").GetComponent<Button>().onClick.Invoke();
    row.Find("q_Button").GetComponent<Button>().onClick.Invoke();

    Transform panel = gui.transform.Find("q_InventoryWindow");
    Assert.True(panel.gameObject.activeSelf);
    Assert.False(gui.m_trophiesPanel.activeSelf);
    Assert.False(gui.m_achievementsPanel.gameObject.activeSelf);
    Assert.Equal("2 of 4", panel.Find("topic").GetComponent<TMP_Text>().text);
    // Four entries in three columns take two rows: ceil(4 / 3) = 2, and 2 × 400 gives 800.
    var list = (RectTransform)panel.Find("Trophies/TrophyList");
    Assert.Equal(800f, list.sizeDelta.y);  // two rows of 400
    // The scrollbar ends at 1, moved from the 0.4 set by InventoryScreen.Build.
    Assert.Equal(1f, panel.Find("Trophies/TrophyListScroll").GetComponent<Scrollbar>().value);

    Assert.Equal(4, list.childCount);
    var positions = new List<Vector2>();
    foreach (Transform slot in list) positions.Add(((RectTransform)slot).anchoredPosition);
    // Each slot is placed at (column × 400, -row × 400); the fourth entry, index 3, goes to column
    // 3 % 3 = 0, row 3 / 3 = 1.
    Assert.Equal(new[] { new Vector2(0, 0), new Vector2(400, 0), new Vector2(800, 0), new Vector2(0, -400) }, positions);
    TMP_Text prefabName = gui.m_trophieElementPrefab.transform.Find("name").GetComponent<TMP_Text>();
    TMP_Text Text(int i, string name) { return list.GetChild(i).Find(name).GetComponent<TMP_Text>(); }
    Image SlotIcon(int i) { return list.GetChild(i).Find("icon_bkg/icon").GetComponent<Image>(); }

    // A Done entry keeps the prefab's name colour and a white icon. A Missing entry shows its text
    // with a grey name and a dark, translucent icon. A Hidden entry shows ?????? instead of its
    // name, keeps its description out, disables the icon and shows a ? text under it.
    Assert.Equal("Eikthyr", Text(0, "name").text);
    Assert.Equal(prefabName.color, Text(0, "name").color);
    Assert.Equal(Color.white, SlotIcon(0).color);
    Assert.Equal("Waits", Text(1, "description").text);
    Assert.Equal(Grey, Text(1, "name").color);
    Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 0.85f), SlotIcon(1).color);
    Assert.Equal("??????", Text(2, "name").text);
    Assert.DoesNotContain("Secret", Text(2, "description").text);
    Assert.False(SlotIcon(2).enabled);
    Assert.Equal("?", SlotIcon(2).transform.GetChild(0).GetComponent<TMP_Text>().text);

    // Refilled with fewer entries: the rest are hidden, and the title is the default.
    entries.RemoveRange(1, 3);
    // The lambda given to Window reads title each time it is called, so from here on it returns
    // null and q falls back to its own name on the next opening.
    title = null;
    // A second window on the same screen, used to check that opening one window closes the other.
    var second = Window("r", new List<WindowEntry>());
    Assert.True(second.Create(gui, Log));
    row.Find("r_Button").GetComponent<Button>().onClick.Invoke();
    Assert.False(panel.gameObject.activeSelf);  // opening another such window closed this one
    Assert.True(second.IsOpen);
    row.Find("q_Button").GetComponent<Button>().onClick.Invoke();
    Assert.False(second.IsOpen);
    // The four slots made before are kept; only the first, for the one remaining entry, is active.
    Assert.Equal(4, list.childCount);
    foreach (Transform slot in list) Assert.Equal(slot == list.GetChild(0), slot.gameObject.activeSelf);
    Assert.Equal("Quests", panel.Find("topic").GetComponent<TMP_Text>().text);
    // One row would be 400, yet the list is 600, the height of the Trophies area it sits in from
    // InventoryScreen.Build.
    Assert.Equal(600f, list.sizeDelta.y);
  }

  [Fact]
  public void Closes()
  {
    InventoryGui gui = Screen();
    var window = Window("q", new List<WindowEntry>());
    Assert.True(window.Create(gui, Log));
    Button open = gui.transform.Find("TabsButtons/q_Button").GetComponent<Button>();

    open.onClick.Invoke();
    // The window's own Closebutton closes it.
    gui.transform.Find("q_InventoryWindow/Closebutton").GetComponent<Button>().onClick.Invoke();
    Assert.False(window.IsOpen);

    // Both the Escape and JoyButtonB names close the window through HandleEscape, which returns
    // true only when it closed an open window.
    foreach (string key in new[] { "Escape", "JoyButtonB" })
    {
      // ZInput keeps pressed keys in static state until Reset, so each round starts with nothing
      // down.
      ZInput.Reset();
      open.onClick.Invoke();
      Assert.False(window.HandleEscape());  // nothing pressed
      ZInput.Press(key);
      Assert.True(window.HandleEscape());
      Assert.False(window.IsOpen);
      Assert.False(window.HandleEscape());  // already closed
    }
    // Clears the last key so later tests do not see it pressed.
    ZInput.Reset();
  }
}
