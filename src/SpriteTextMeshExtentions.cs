using UnityEngine;

/// <summary>
/// Класс расширения для спрайт шрифта
/// </summary>
public static class SpriteTextMeshExtentions
{
    /// <summary>
    /// Задать текст.
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <param name="text">Текст.</param>
    public static void SpriteTextSet(this GameObject go, string text)
    {
        // All of these helpers do nothing when the object is null or has no SpriteTextMesh.
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                stm.Text = text;
            }
        }
    }

    /// <summary>
    /// Получить текст
    /// </summary>
    /// <param name="go">Игровой объект</param>
    /// <returns>Текст</returns>
    public static string SpriteTextGet(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                return stm.Text;
            }
        }
        // An object that is not sprite text reads as empty text.
        return string.Empty;
    }

    /// <summary>
    /// Получить Компонент SpriteTextMesh.
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <returns> компонент SpriteTextMesh</returns>
    public static SpriteTextMesh SpriteTextGetComponent(this GameObject go)
    {
        SpriteTextMesh res = null;
        if (go != null)
        {
            res = go.GetComponent<SpriteTextMesh>();
        }
        return res;
    }

    /// <summary>
    /// Проверка, является ли объект SpriteText
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <returns>true если объект SpriteText.</returns>
    public static bool IsSpriteText(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Перестроить Mesh. Только размер или только текст !
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    public static void SpriteTextRebuild(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // A fast rebuild is meant for a change of only the size or only the text, not both
                // at once.
                stm.ReCreateFast();
            }
        }
    }

    /// <summary>
    /// Перестроить texUVs. Только размер или только текст !
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    public static void SpriteTextRebuildSize(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // This rebuilds only the texture UVs, under the same rule of size only or text
                // only.
                stm.ReCreateSize();
            }
        }
    }

    /// <summary>
    /// Задать цвет текста
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <param name="vertexColor">цвет.</param>
    public static void SpriteTextVertexColor(this GameObject go, Color vertexColor)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                stm.VertexColor = vertexColor;
            }
        }
    }

    /// <summary>
    /// Получить цвет текста.
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <returns>цвет.</returns>
    public static Color SpriteTextGetVertexColor(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                return stm.VertexColor;
            }
        }
        // White is returned when no sprite text is present, so callers always get a usable colour.
        return Color.white;
    }

    /// <summary>
    /// Задать прозрачность
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <param name="vertexAlpha">прозрачность (0-1).</param>
    public static void SpriteTextVertexAlpha(this GameObject go, float vertexAlpha)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // Color is a struct, so it is copied, changed and assigned back. Writing to
                // stm.VertexColor.a directly would not compile.
                Color col = stm.VertexColor;
                col.a = vertexAlpha;
                stm.VertexColor = col;
            }
        }
    }

    /// <summary>
    /// Задать размер шрифта
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <param name="characterSize">Размер шрифта.</param>
    public static void SpriteTextCharacterSize(this GameObject go, float characterSize)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                stm.CharacterSize = characterSize;
            }
        }
    }

    /// <summary>
    /// Задать якорь (положение текста относительно основного объекта).
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <param name="anchor">Якорь.</param>
    public static void SpriteTextAnchor(this GameObject go, TextAnchor anchor)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                stm.Anchor = anchor;
            }
        }
    }

    /// <summary>
    /// Задать выравнивание
    /// </summary>
    /// <param name="go">Игровой объект.</param>
    /// <param name="alignment">Выравнивание.</param>
    public static void SpriteTextAlignment(this GameObject go, TextAlignment alignment)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                stm.Alignment = alignment;
            }
        }
    }
}
