/*
 * Draws a string as a row of sprite child objects, one for each non-space character. Sprites come
 * from a cache, or are loaded from Resources at fontPath + fontPrefix + the character. Setting
 * Text destroys the previous children, lays out the new ones left to right while summing the total
 * width, then shifts them by that width for the chosen alignment. The cache lives as long as the
 * instance. Awake fills it from the number sprites and the preload symbol list before the default
 * text is drawn.
 */
using UnityEngine;
using System.Collections.Generic;



public class BitmapText : MonoBehaviour {
    [Header ("Options")]
    public string fontPath;
    public string fontPrefix;
    public string defaultText = string.Empty;
    public float spacing;
    public float spaceSpacing = 0.1f;
    public string sortingLayer = "UI";
    public int orderInLayer;
    public float scale = 1.0f;
    public XAlignment xAlign;

    public enum XAlignment { Left, Center, Right };

    private string _text = string.Empty;
    /// <summary>
    /// The setter redraws at once, even when the new value equals the old one.
    /// </summary>
    public string Text { get {return _text;} set { _text = value; UpdateText(); }}

    [Header ("Pre-values for numbers")][SerializeField]
    private bool _usePreValuesForNumbers;
    [SerializeField]
    private Sprite[]_numbersArray;
    [Header ("Cache")][SerializeField]
    private bool _loadSymbolsAtStart = true;
    [SerializeField]
    private string _symbolsToLoad = "0123456789";

    [HideInInspector]
    public GameObject[] charObjects;

    float _allWidth = 0;
    /// <summary>
    /// Left-aligned local positions, kept so JustifyText can shift from them on every redraw.
    /// </summary>
    Vector3[] _charPositions;

    Dictionary<string, Sprite> _charPics;

    void Awake () {
        _charPics = new Dictionary<string, Sprite>();
        LoadAtStartIfNeeded();

        // Must come after the cache is built, because the setter draws immediately and reads
        // _charPics.
        Text = defaultText;
    }

    void LoadAtStartIfNeeded() {
        if (_usePreValuesForNumbers)
        {
            for (int i = 0; i < _numbersArray.Length; i++)
            {
                // Keys are the index written in decimal, so only entries 0 to 9 can match a
                // single-character lookup.
                _charPics[i.ToString()] = _numbersArray[i];
            }
        }

        if (_loadSymbolsAtStart)
        {
            for (int i = 0; i < _symbolsToLoad.Length; i++)
            {
                string s = _symbolsToLoad.Substring(i, 1);
                // Symbols already taken from _numbersArray are skipped, so those sprites win over
                // Resources.
                if (!_charPics.ContainsKey(s)) {
                    LoadSymbol(s);
                }
            }
        }
    }

    void UpdateText () {
        ClearText();
        CreateText();
    }

    void CreateText() {
        _allWidth = 0f;
        _charPositions = new Vector3[Text.Length];
        charObjects = new GameObject[Text.Length];

        for (int i = 0; i < Text.Length; i++) {
            bool charIsSpace = false;
            GameObject newObj = null;

            if (Text[i].ToString() == " ") {
                charIsSpace = true;
            } else {
                newObj = CreateOneCharFromSymbol(Text[i].ToString());
            }

            if (!charIsSpace && newObj != null) {
                newObj.transform.parent = transform;
                float charWidth = newObj.GetComponent<SpriteRenderer>().bounds.size.x;
                // Each character's centre sits half its width past the running total. Example:
                // widths 1 and 2 with spacing 0.1 give centres 0.5 and 2.1, and a total of 3.2.
                newObj.transform.localPosition = new Vector3(_allWidth + charWidth / 2, 0, 0);
                _allWidth += charWidth;
                _allWidth += spacing;

                charObjects[i] = newObj;
                _charPositions[i] = newObj.transform.localPosition;
            } else {
                // CreateOneCharFromSymbol never returns null, so only spaces come here.
                _allWidth += spaceSpacing;
            }
        }
        // Removes the spacing added after the last drawn character, so the example total becomes
        // 3.1. Empty text would drop below zero by the spacing, hence the clamp.
        _allWidth -= spacing;
        if (_allWidth < 0) {
            _allWidth = 0;
        }

        JustifyText();
    }

    void ClearText() {
        if (charObjects == null) {
            return;
        }
        foreach (GameObject gm in charObjects) {
            // Destroy takes effect at the end of the frame, so old and new characters briefly
            // coexist.
            Destroy(gm);
        }
    }

    GameObject CreateOneCharFromSymbol(string symb) {
        GameObject charGm = new GameObject("Char");
        SpriteRenderer sr = charGm.AddComponent<SpriteRenderer>();

        Sprite s = SpriteForSymbol(symb);
        // Without a sprite the object is still created and placed; only its sorting settings stay
        // at their defaults.
        if (s != null) {
            sr.sprite = s;
            sr.sortingLayerName = sortingLayer;
            sr.sortingOrder = orderInLayer;
        }

        charGm.transform.localScale = new Vector3(scale, scale, 1);

        return charGm;
    }

    Sprite SpriteForSymbol(string symb) {
        if (_charPics.ContainsKey(symb)) {
            return _charPics[symb];
        } else {
            // Failed loads are not cached, so a missing symbol is looked up in Resources again on
            // every redraw.
            if (LoadSymbol(symb)) {
                return _charPics[symb];
            } else {
                return null;
            }
        }
    }

    void JustifyText() {
        for (int i = 0; i < charObjects.Length; i++) {
            if (charObjects[i] == null) {
                continue;
            }
            if (xAlign == XAlignment.Left) {
                charObjects[i].transform.localPosition = _charPositions[i];
            } else if (xAlign == XAlignment.Right) {
                // Right alignment moves the row left by its full width, so it ends near the local
                // origin. Center moves it by half: with a total of 3.1, a centre at 0.5 becomes
                // -1.05.
                charObjects[i].transform.localPosition = new Vector3(_charPositions[i].x - _allWidth, _charPositions[i].y, _charPositions[i].z);
            } else if (xAlign == XAlignment.Center) {
                charObjects[i].transform.localPosition = new Vector3(_charPositions[i].x - _allWidth / 2f, _charPositions[i].y, _charPositions[i].z);
            }
        }
    }

    bool LoadSymbol(string symb) {
        string path = fontPath + fontPrefix + symb;
        Sprite loadedSpr = Resources.Load<Sprite>(path);
        if (loadedSpr != null) {
            _charPics[symb] = loadedSpr;
            return true;
        } else {
            return false;
        }
    }
}
