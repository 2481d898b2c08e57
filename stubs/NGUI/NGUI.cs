// Replacement for the NGUI toolkit: the widgets, grid, panel, typewriter, delegates and localization
// that the game's scripts use, written from their calls. Own code, not NGUI's; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
    public int depth;
    public Color color = new Color(1f, 1f, 1f);

    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 16;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UI2DSprite : UIWidget { }

public class UIPanel : MonoBehaviour
{
    /// <summary>The clip rect last set: centre offset and size.</summary>
    public float clipX, clipY, width, height;

    public void SetRect(float x, float y, float width, float height)
    {
        clipX = x;
        clipY = y;
        this.width = width;
        this.height = height;
    }
}

public class UIScrollView : MonoBehaviour
{
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
}

/// <summary>Lays the active children out in rows of maxPerLine (0: one row), cellWidth by cellHeight.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;

    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            int column = maxPerLine > 0 ? index % maxPerLine : index;
            int row = maxPerLine > 0 ? index / maxPerLine : 0;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, 0f);
            index++;
        }
    }
}

/// <summary>Types its label's text a character at a time from the first frame after each enable.</summary>
public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    UILabel label;
    string fullText;
    float typed;
    bool reset, active;

    void OnEnable()
    {
        reset = true;
        active = true;
    }

    void Update()
    {
        if (!active) return;
        if (reset)
        {
            reset = false;
            label = GetComponent<UILabel>();
            fullText = label.text;
            typed = 0f;
        }
        typed += Time.deltaTime * charsPerSecond;
        int count = System.Math.Min(fullText.Length, (int)typed);
        label.text = fullText.Substring(0, count);
        if (count < fullText.Length) return;
        active = false;
        EventDelegate.Execute(onFinished);
    }
}

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    public void Execute() { callback(); }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}

/// <summary>Texts from the "Localization" resource: a "KEY,English" header, then one "key,text" line each.</summary>
public static class Localization
{
    static Dictionary<string, string> texts;

    public static string Get(string key)
    {
        if (texts == null)
        {
            texts = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Localization");
            foreach (string line in asset == null ? new string[0] : asset.text.Split('\n'))
            {
                int comma = line.IndexOf(',');
                if (comma > 0) texts[line.Substring(0, comma)] = line.Substring(comma + 1).TrimEnd('\r');
            }
        }
        return texts.TryGetValue(key, out string text) ? text : key;
    }
}
