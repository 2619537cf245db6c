using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prirotra.Shared
{
  // How an entry in an inventory window is drawn.
  internal class WindowEntry
  {
    public Sprite Icon;
    public string Name;
    public string Description;
    public EntryState State;
  }

  // Done and Missing show the entry, Done in colour; Hidden shows only that something is there.
  internal enum EntryState
  {
    Done,
    Missing,
    Hidden,
  }

  // A window listed in the inventory UI's button row, built by copying the game's own Trophies
  // window (and its button): same layout, scroll, fonts and icons. Only the close wiring and
  // the contents differ.
  internal sealed class InventoryWindow
  {
    private const string PanelSuffix = "_InventoryWindow";
    private const string HiddenText = "<i>Only Odin knows what is hidden here.</i>";
    private static readonly Color GreyIcon = new Color(0.25f, 0.25f, 0.25f, 0.85f);
    private static readonly Color GreyText = new Color(0.55f, 0.55f, 0.55f, 1f);

    private readonly string _id;
    private readonly string _title;
    private readonly string _tooltip;
    private readonly System.Func<Sprite> _buttonIcon;
    // Fills the list, returning a title or null for the default title.
    private readonly System.Func<List<WindowEntry>, string> _fill;

    private GameObject _panel;
    private RectTransform _listRoot;
    private Scrollbar _scrollbar;
    private TMP_Text _titleText;
    private float _baseHeight;

    // Slots are created once and then reused.
    private readonly List<Slot> _slots = new List<Slot>();

    public InventoryWindow(string id, string title, string tooltip,
                           System.Func<Sprite> buttonIcon, System.Func<List<WindowEntry>, string> fill)
    {
      _id = id;
      _title = title;
      _tooltip = tooltip;
      _buttonIcon = buttonIcon;
      _fill = fill;
    }

    public bool IsOpen { get { return _panel != null && _panel.activeSelf; } }

    public bool Create(InventoryGui gui, BepInEx.Logging.ManualLogSource log)
    {
      try
      {
        CreatePanel(gui);
        CreateButton(gui, log);
        return true;
      }
      catch (System.Exception e)
      {
        log.LogWarning("Couldn't add the " + _title + " window: " + e);
        if (_panel != null) Object.Destroy(_panel);
        _panel = null;
        return false;
      }
    }

    private void CreatePanel(InventoryGui gui)
    {
      GameObject original = gui.m_trophiesPanel;
      string listPath = PathFrom(original.transform, gui.m_trophieListRoot);
      string scrollPath = PathFrom(original.transform, gui.m_trophyListScroll.transform);
      _slots.Clear();

      _panel = Object.Instantiate(original, original.transform.parent);
      _panel.name = _id + PanelSuffix;
      _panel.SetActive(false);
      _listRoot = (RectTransform)_panel.transform.Find(listPath);
      _scrollbar = _panel.transform.Find(scrollPath)?.GetComponent<Scrollbar>();
      _baseHeight = gui.m_trophieListRoot.rect.height;

      // Strip the copied trophies and the UI groups.
      for (int i = _listRoot.childCount - 1; i >= 0; i--)
        Object.Destroy(_listRoot.GetChild(i).gameObject);
      foreach (UIGroupHandler group in _panel.GetComponentsInChildren<UIGroupHandler>(true))
        Object.Destroy(group);

      string trophies = Localization.instance.Localize("$inventory_trophies");
      foreach (TMP_Text text in _panel.GetComponentsInChildren<TMP_Text>(true))
      {
        if (text.transform.IsChildOf(_listRoot)) continue;
        if (text.text != trophies && text.text != "$inventory_trophies") continue;
        // The copy's Localize script would switch the text back to "Trophies".
        foreach (Component component in text.GetComponents<Component>())
          if (component != null && component.GetType().Name == "Localize")
            Object.Destroy(component);
        text.text = _title;
        _titleText = text;
      }

      // The copied close button closes this window instead.
      foreach (Button button in _panel.GetComponentsInChildren<Button>(true))
        if (Rewire(button.onClick, "OnCloseTrophies"))
          button.onClick.AddListener(Close);
    }

    private void CreateButton(InventoryGui gui, BepInEx.Logging.ManualLogSource log)
    {
      // The game's own button, matched by what it does (labels aren't stable across languages).
      Button trophies = null;
      foreach (Button candidate in gui.GetComponentsInChildren<Button>(true))
      {
        if (!HasPersistent(candidate.onClick, "OnOpenTrophies")) continue;
        if (candidate.name.EndsWith("_Button") || candidate.transform.IsChildOf(_panel.transform)) continue;
        trophies = candidate;
        break;
      }
      if (trophies == null)
      {
        log.LogWarning("Couldn't find the Trophies button; the " + _title + " window has no button.");
        return;
      }

      GameObject copy = Object.Instantiate(trophies.gameObject, trophies.transform.parent);
      copy.name = _id + "_Button";
      Button button = copy.GetComponent<Button>();
      Rewire(button.onClick, "OnOpenTrophies");
      button.onClick.AddListener(() => Open(gui));

      // The copy goes right after the trophy button, in the same parent. Without a layout
      // group the row is respaced by hand.
      copy.transform.SetSiblingIndex(trophies.transform.GetSiblingIndex() + 1);
      bool laidOut = copy.transform.parent.GetComponent<LayoutGroup>() != null;
      if (!laidOut) SpreadRow((RectTransform)trophies.transform, (RectTransform)copy.transform);

      // Tooltip and icon are Valheim's own.
      UITooltip tip = copy.GetComponent<UITooltip>();
      if (tip != null) tip.Set(_title, _tooltip);
      Image icon = copy.transform.Find("Image")?.GetComponent<Image>();
      Sprite sprite = _buttonIcon?.Invoke();
      if (icon != null && sprite != null)
      {
        icon.sprite = sprite;
        icon.preserveAspect = true;
      }
    }

    // Places the copy next to the trophy button when the button row isn't a layout group:
    // the siblings at the same height and size are spaced evenly from the first to the last
    // so the row's centre doesn't move.
    private static void SpreadRow(RectTransform trophies, RectTransform added)
    {
      var row = new List<RectTransform>();
      foreach (Transform child in trophies.parent)
      {
        var rect = child as RectTransform;
        if (rect == null || child == added) continue;
        if (Mathf.Abs(rect.anchoredPosition.y - trophies.anchoredPosition.y) >= 1f) continue;
        if ((rect.sizeDelta - trophies.sizeDelta).sqrMagnitude >= 1f) continue;
        row.Add(rect);
      }
      row.Sort((a, b) => a.anchoredPosition.x.CompareTo(b.anchoredPosition.x));
      row.Insert(row.IndexOf(trophies) + 1, added);
      if (row.Count < 3) return;

      float left = row[0].anchoredPosition.x;
      float right = row[row.Count - 1].anchoredPosition.x;
      float step = Mathf.Max(right - left, 0f) / (row.Count - 2);
      float width = ((RectTransform)trophies.parent).rect.width;
      if (width > 0f) step = Mathf.Min(step, (width - trophies.sizeDelta.x - 8f) / (row.Count - 1));
      float x = (left + right) / 2f - step * (row.Count - 1) / 2f;
      foreach (RectTransform rect in row)
      {
        rect.anchoredPosition = new Vector2(x, trophies.anchoredPosition.y);
        x += step;
      }
    }

    // The slash path from root down to target.
    private static string PathFrom(Transform root, Transform target)
    {
      var parts = new List<string>();
      for (Transform current = target; current != null && current != root; current = current.parent)
        parts.Insert(0, current.name);
      return string.Join("/", parts);
    }

    // true if the event was listening to method (i.e. it was the game's own button).
    private static bool HasPersistent(UnityEventBase onClick, string method)
    {
      for (int i = 0; i < onClick.GetPersistentEventCount(); i++)
        if (onClick.GetPersistentMethodName(i) == method) return true;
      return false;
    }

    // Turns off the copy's persistent calls to method, so it touches nothing of the trophies
    // window; true if there were any.
    private static bool Rewire(UnityEventBase onClick, string method)
    {
      bool rewired = false;
      for (int i = 0; i < onClick.GetPersistentEventCount(); i++)
      {
        if (onClick.GetPersistentMethodName(i) != method) continue;
        onClick.SetPersistentListenerState(i, UnityEventCallState.Off);
        rewired = true;
      }
      return rewired;
    }

    private void Open(InventoryGui gui)
    {
      if (_panel == null) return;
      gui.m_trophiesPanel.SetActive(false);
      gui.m_achievementsPanel.gameObject.SetActive(false);
      // Other windows of this kind are closed too, like the other panels' buttons do.
      Transform parent = _panel.transform.parent;
      foreach (Transform child in parent)
        if (child.gameObject != _panel && child.name.EndsWith(PanelSuffix))
          child.gameObject.SetActive(false);
      _panel.SetActive(true);
      Fill(gui);
    }

    public void Close()
    {
      if (_panel != null) _panel.SetActive(false);
    }

    // The trophy window's own back behaviour: B or Escape closes it, and the event is reported
    // as handled so the caller doesn't also close the whole inventory.
    public bool HandleEscape()
    {
      if (!IsOpen) return false;
      if (!ZInput.GetButtonDown("JoyButtonB") && !ZInput.GetKeyDown(KeyCode.Escape)) return false;
      Close();
      return true;
    }

    private void Fill(InventoryGui gui)
    {
      if (Player.m_localPlayer == null || _listRoot == null) return;

      var entries = new List<WindowEntry>();
      string title = _fill(entries);
      float space = gui.m_trophieListSpace;
      int columns = Columns();

      while (_slots.Count < entries.Count) _slots.Add(NewSlot(gui));
      for (int i = 0; i < _slots.Count; i++)
      {
        Slot slot = _slots[i];
        if (i >= entries.Count) { if (slot.Root.activeSelf) slot.Root.SetActive(false); continue; }
        WindowEntry entry = entries[i];
        slot.Root.SetActive(true);
        ((RectTransform)slot.Root.transform).anchoredPosition = new Vector2((i % columns) * space, (i / columns) * -space);

        switch (entry.State)
        {
          case EntryState.Done:
            SetIcon(slot, entry.Icon, Color.white);
            SetText(slot.Name, entry.Name, slot.NameColor);
            SetText(slot.Description, entry.Description, slot.DescriptionColor);
            break;
          case EntryState.Missing:
            SetIcon(slot, entry.Icon, GreyIcon);
            SetText(slot.Name, entry.Name, GreyText);
            SetText(slot.Description, entry.Description, GreyText);
            break;
          default:
            SetIcon(slot, null, GreyIcon);
            SetText(slot.Name, "??????", GreyText);
            SetText(slot.Description, HiddenText, GreyText);
            break;
        }
      }

      if (_titleText != null) _titleText.text = title ?? _title;
      int rows = (entries.Count + columns - 1) / columns;
      _listRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(_baseHeight, rows * space));
      if (_scrollbar != null) _scrollbar.value = 1f;
    }

    private sealed class Slot
    {
      public GameObject Root;
      public Image Icon;
      public TMP_Text Name;
      public TMP_Text Description;
      public Color NameColor;
      public Color DescriptionColor;
      public GameObject QuestionMark;
    }

    private Slot NewSlot(InventoryGui gui)
    {
      GameObject root = Object.Instantiate(gui.m_trophieElementPrefab, _listRoot);
      Transform element = root.transform;
      var slot = new Slot
      {
        Root = root,
        Icon = element.Find("icon_bkg/icon")?.GetComponent<Image>(),
        Name = element.Find("name")?.GetComponent<TMP_Text>(),
        Description = element.Find("description")?.GetComponent<TMP_Text>(),
      };
      slot.NameColor = slot.Name != null ? slot.Name.color : Color.white;
      slot.DescriptionColor = slot.Description != null ? slot.Description.color : Color.white;
      return slot;
    }

    private static void SetText(TMP_Text text, string value, Color color)
    {
      if (text == null) return;
      text.text = value;
      text.color = color;
    }

    private static void SetIcon(Slot slot, Sprite sprite, Color color)
    {
      Image icon = slot.Icon;
      if (icon == null) return;
      if (sprite != null)
      {
        icon.enabled = true;
        icon.sprite = sprite;
        icon.color = color;
        if (slot.QuestionMark != null) slot.QuestionMark.SetActive(false);
        return;
      }
      icon.enabled = false;
      if (slot.QuestionMark == null && slot.Name != null)
      {
        // The Name text's own settings give the question mark the same font.
        GameObject copy = Object.Instantiate(slot.Name.gameObject, icon.transform);
        var rect = (RectTransform)copy.transform;
        rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; rect.pivot = new Vector2(0.5f, 0.5f);
        rect.offsetMin = Vector2.zero; rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;
        var text = copy.GetComponent<TMP_Text>();
        float height = ((RectTransform)icon.transform).rect.height;
        text.enableAutoSizing = false;
        text.fontSize = height > 0 ? height * 0.8f : 48f;
        text.alignment = TextAlignmentOptions.Center;
        text.color = GreyText;
        text.text = "?";
        slot.QuestionMark = copy;
      }
      if (slot.QuestionMark != null) slot.QuestionMark.SetActive(true);
    }

    // The column count is the widest trophy position in the ObjectDB, cached per ObjectDB.
    private static int s_columns;
    private static ObjectDB s_columnsDb;

    private static int Columns()
    {
      if (s_columnsDb == ObjectDB.instance && s_columns > 0) return s_columns;
      int columns = 1;
      foreach (GameObject prefab in ObjectDB.instance.m_items)
      {
        ItemDrop item = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
        if (item != null && item.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Trophy)
          columns = Mathf.Max(columns, item.m_itemData.m_shared.m_trophyPos.x + 1);
      }
      s_columnsDb = ObjectDB.instance;
      s_columns = columns;
      return columns;
    }
  }
}
