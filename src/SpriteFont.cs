using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;
using ObteRia;

/// <summary>
/// Словарь
/// </summary>
public class FontDict
{
    //-------------------------------------------------
    public string filePath;
    public string fileFullName;

    // realization singleton
    private static FontDict instance;
    // отображение
    private Hashtable dict;
    // разделитель для слов
    private string[] fraseSeparators = new string[] { " ", "	", "=", "," };

    //-------------------------------------------------
    // realization singleton
    //-------------------------------------------------
    #region

    /// <summary>
    /// Initializes a new instance of the <see cref="FontDict"/> class.
    /// </summary>
    public FontDict() { }

    /// <summary>
    /// Gets the singleton instance. FontDict Path ../Load/Fonts/FontTable.dict
    /// </summary>
    /// <returns>The instance.</returns>
    public static FontDict I()
    {
        // The first call builds the table and loads FontTable.dict. Every later call returns that
        // same instance.
        if (instance != null)
        {
            return instance;
        }
        instance = new FontDict();
        instance.dict = new Hashtable();
        instance.filePath = PathUtils.GetAppPath() + "/Load/Fonts/";
        instance.fileFullName = instance.filePath + "FontTable.dict";
        instance.Load(instance.fileFullName);
        if (Stat.isDebug)
        {
            Debug.Log("FontDictionary instance created.");
        }
        return instance;
    }

    /// <summary>
    /// Reloads FontDictionary. 
    /// </summary>
    public static void Reload()
    {
        // Reload reads the same file into the existing table. Keys in the file are overwritten,
        // and keys no longer in the file remain.
        FontDict i = I();
        i.Load(i.fileFullName);
    }

    /// <summary>
    /// Gets the singleton instance. FontDict Path + "/Load/Fonts/" + fileName
    /// </summary>
    /// <returns>The instance.</returns>
    public static FontDict I(string fileName)
    {
        // The file name is used only if no instance exists yet. Otherwise the existing table is
        // returned unchanged.
        if (instance != null)
        {
            return instance;
        }
        instance = new FontDict();
        instance.dict = new Hashtable();
        instance.filePath = PathUtils.GetAppPath() + "/Load/Fonts/";
        instance.fileFullName = instance.filePath + fileName;
        instance.Load(instance.fileFullName);
        if (Stat.isDebug)
        {
            Debug.Log("FontDictionary instance created.");
        }
        return instance;
    }

    #endregion

    //-------------------------------------------------
    // Методы
    //-------------------------------------------------
    #region

    /// <summary>
    /// Gets the specified value by the specified key.
    /// </summary>
    /// <param name="key">ключ.</param>
    /// <returns>значение.</returns>
    public object Get(object key)
    {
        if (dict.Contains(key))
        {
            return dict[key];
        }
        // A missing key gives null, never an exception.
        return null;
    }

    /// <summary>
    /// Check contains the specified key.
    /// </summary>
    /// <param name="key">ключ.</param>
    /// <returns>true если ключ есть.</returns>
    public bool Cont(object key)
    {
        if (dict.Contains(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Установить значение, если нет ключа - добавить
    /// </summary>
    /// <param name="key">ключ.</param>
    /// <param name="val">значение.</param>
    public void Set(object key, object val)
    {
        // A repeated key in the file replaces the earlier entry, so the last line wins.
        if (dict.Contains(key))
        {
            dict[key] = val;
        }
        else
        {
            dict.Add(key, val);
        }
    }

    /// <summary>
    /// Load словаря из файла. Parse -> key, value. Символ ; начинает комментарий до конца строки.
    /// </summary>
    /// <param name="fileName">путь к файлу словаря.</param>
    public void Load(string fileName)
    {
        string line = "-";
        int pos;
        string[] lexemes;
        string[] value;
        StreamReader sr = new StreamReader(fileName);
        if (sr != null)
        {
            try
            {
                line = sr.ReadLine().Trim(); // reading line
                while (line != null)
                {
                    pos = line.IndexOf(";");
                    if (pos >= 0)
                    {
                        line = line.Replace(line.Substring(pos), string.Empty);
                    }
                    // Space, tab, '=' and ',' all separate fields. This means a width in the file
                    // cannot use a comma as its decimal mark.
                    lexemes = line.Split(fraseSeparators, StringSplitOptions.RemoveEmptyEntries);
                    // A line needs a key, a cell index and a width. Shorter lines are skipped, and
                    // fields after the third are ignored.
                    if (lexemes.Length >= 3)
                    {
                        if ((lexemes[0] != null) && (lexemes[1] != null) && (lexemes[2] != null))
                        {
                            // The entry is stored as string[2]: {cell index in hex, width}.
                            // GetFontWidth and GetSpriteUV depend on this layout.
                            value = new string[] { lexemes[1], lexemes[2] };
                            Set(lexemes[0], value);
                        }
                    }
                    line = sr.ReadLine();
                }
                sr.Close();
                if (Stat.isDebug)
                {
                    Debug.Log("ExDictionary.Loaded " + fileName);
                }
            }
            catch (Exception ex)
            {
                sr.Close();
                Debug.LogError("ExDictionary.Load failed: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("ExDictionary.Load failed");
        }
    }
    #endregion
}
#region SpriteFontDecode
/// <summary>
/// Класс для работы со спрайтовым шрифтом
/// </summary>
public class SpriteFontDecode
{
    /// <summary>
    /// Количество знаков по ширине
    /// </summary>
    public int texX = 16;

    /// <summary>
    /// Количество знаков по высоте
    /// </summary>
    public int texY = 16;

    /// <summary>
    /// неопределённый символ
    /// </summary>
    public string undefinedSymbol = "DFFF";

    /// <summary>
    /// Create Font Decode
    /// </summary>
    /// <returns>Sprite Font Decode</returns>
    public static SpriteFontDecode Create()
    {
        return new SpriteFontDecode();
    }

    /// <summary>
    /// Create Font Decode
    /// </summary>
    /// <param name="fontX"> Количество знаков по ширине.</param>
    /// <param name="fontY">Количество знаков по высоте.</param>
    /// <returns>Sprite Font Decode</returns>
    public static SpriteFontDecode Create(int fontX, int fontY)
    {
        return new SpriteFontDecode() { texX = fontX, texY = fontY };
    }

    /// <summary>
    /// Gets the width of the font.
    /// </summary>
    /// <returns>The font width.</returns>
    /// <param name="fdi">FontDict</param>
    /// <param name="utf">Unicode character</param>
    public float GetFontWidth(FontDict fdi, char utf)
    {
        // The key is the character code as 4 uppercase hex digits with zero padding, so 'A'
        // becomes "0041".
        string s = string.Format("{0,4:X}", Convert.ToInt32(utf));
        s = s.Replace(" ", "0");
        // Characters with no entry fall back to the undefinedSymbol key.
        if (!fdi.Cont(s))
        {
            s = undefinedSymbol;
        }
        string[] DecVal = (string[])fdi.Get(s);
        if (DecVal != null)
        {
            // An empty width means full width, 1.0.
            if (DecVal[1] == string.Empty)
            {
                return 1.0f;
            }
            return ToSingleExt(DecVal[1]);
        }
        return 1.0f;
    }

    /// <summary>
    /// Gets the sprite UV of the character.
    /// </summary>
    /// <returns>The font uv.</returns>
    /// <param name="fdi">FontDict</param>
    /// <param name="utf">Unicode character</param>
    public Rect GetSpriteUV(FontDict fdi, char utf)
    {
        string s = string.Format("{0,4:X}", Convert.ToInt32(utf));
        s = s.Replace(" ", "0");
        if (!fdi.Cont(s))
        {
            s = undefinedSymbol;
        }
        int texN;
        float texW;
        string[] DecVal = (string[])fdi.Get(s);
        if (DecVal != null)
        {
            if (DecVal[0] == string.Empty)
            {
                // Empty fields are filled with defaults in the stored array itself, so the table
                // entry changes for later lookups.
                DecVal[0] = "0100";
            }
            if (DecVal[1] == string.Empty)
            {
                DecVal[1] = "1.0";
            }
            // The cell index is read as hex.
            texN = Convert.ToInt32(DecVal[0], 16);
            texW = ToSingleExt(DecVal[1]);
        }
        else
        {
            texN = Convert.ToInt32("0100", 16);
            texW = 1.0f;
        }
        return GetTexUV(texN, texW);
    }

    /// <summary>
    /// ToSingle with any format. strType 1,245 or 1.245
    /// </summary>
    /// <param name="str">строка с числом.</param>
    /// <returns>значение с плавающей точкой.</returns>
    private static float ToSingleExt(string str)
    {
        // The number is tried as written, then with ',' changed to '.', both with '.' as the
        // decimal mark whatever the locale, then with '.' changed to ','. If all three fail, the
        // result is 0.
        bool res;
        float value;
        res = float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        if (!res)
        {
            string newstr = str.Replace(",", ".");
            res = float.TryParse(newstr, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            if (!res)
            {
                newstr = str.Replace(".", ",");
                res = float.TryParse(newstr, out value);
            }
        }
        return value;
    }

    /// <summary>
    /// Получить UV
    /// </summary>
    /// <returns>UV Tex2d</returns>
    /// <param name="texN">UV number.</param>
    /// <param name="texW">UV width (1.0f начальное).</param>
    private Rect GetTexUV(int texN, float texW)
    {
        // Cells are counted left to right and top to bottom. Example: 16x16 grid, texN 65 gives u
        // 1 and v 4, a cell size of 0.0625, and vv = 1 - 0.25 - 0.0625 = 0.6875.
        Vector2 texSize = new Vector2(1f / texX, 1f / texY);
        int u = texN % texX;
        int v = texN / texX;
        float wdt = texSize.x * texW;
        // A narrow glyph is centred in its cell. Example: texW 0.5 gives width 0.03125 and uu =
        // 0.0625 + 0.015625 = 0.078125.
        float uu = u * texSize.x + ((texSize.x - wdt) * 0.5f);
        float vv = 1f - v * texSize.y - texSize.y;
        float hht = texSize.y;

        return new Rect(uu, vv, wdt, hht);
    }
}
#endregion

#region SpriteText
/// <summary>
/// Объект со спрайт текстом
/// </summary>
public class SpriteText
{
    /// <summary>
    /// Game Object
    /// </summary>
    public GameObject go;
    /// <summary>
    /// SpriteTextMesh
    /// </summary>
    public SpriteTextMesh stm;

    /// <summary>
    /// Create Sprite Text
    /// </summary>
    /// <returns> SpriteText</returns>
    public static SpriteText Create()
    {
        // Each call creates a new scene object. The caller owns it and must destroy it.
        SpriteText sti = new SpriteText();
        sti.go = new GameObject();
        sti.go.name = "Sprite Text";
        sti.stm = sti.go.AddComponent<SpriteTextMesh>();
        // false requests a mesh that is not shared. Only the two-argument overload can request a
        // shared one.
        sti.stm.ReCreateWithMaterial(false);
        return sti;
    }

    /// <summary>
    /// Create Sprite Text
    /// </summary>
    /// <param name="tname">имя объекта.</param>
    /// <returns>SpriteText</returns>
    public static SpriteText Create(string tname)
    {
        SpriteText sti = new SpriteText();
        sti.go = new GameObject();
        sti.go.name = tname;
        sti.stm = sti.go.AddComponent<SpriteTextMesh>();
        sti.stm.ReCreateWithMaterial(false);
        return sti;
    }

    /// <summary>
    /// Create Sprite Text
    /// </summary>
    /// <param name="tname">имя объекта.</param>
    /// <param name="sharemesh">общий меш.</param>
    /// <returns>SpriteText</returns>
    public static SpriteText Create(string tname, bool sharemesh)
    {
        SpriteText sti = new SpriteText();
        sti.go = new GameObject();
        sti.go.name = tname;
        sti.stm = sti.go.AddComponent<SpriteTextMesh>();
        sti.stm.ReCreateWithMaterial(sharemesh);
        return sti;
    }
}
#endregion
