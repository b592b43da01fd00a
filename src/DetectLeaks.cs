/*
 * Collects counts of loaded Unity objects by type, plus rough size estimates, and shows them in a
 * window in the bottom-right corner. Update toggles the overlay with a key chord, then calls
 * DoCountsCollect every frame. That method samples at most once per timeCountsCollect seconds and
 * writes formatted strings into the shared ObjectCounters instance, which OnGUI and CountersWindow
 * only read. Start must run before the first Update or OnGUI, because it creates that instance and
 * the label style. Texture sizes are estimated from pixel formats, while audio and bundle sizes
 * are looked up in Reg's SOUNDS section and WindowMgr's loaded windows.
 */
using System.Xml;
using ObteRia;
using UnityEngine;

/// <summary>
/// Максимально возможный набор данных об объектах.
/// </summary>
[System.Serializable] public class ObjectCounters
{
    // Объекты всех мастей.
    public string countAllObjects;
    // GameObjects.
    public string countGameObjects;
    // Меши.
    public string countMeshes;
    // Материалы.
    public string countMaterials;
    // Текстуры.
    public string countTextures;
    // Компоненты.
    public string countComponents;
    // Коллайдеры. 
    public string countComponentColliders;
    /// <summary>
    /// Box and mesh collider counts are subsets of countComponentColliders, which is itself a
    /// subset of countComponents, because FindObjectsOfTypeAll also matches derived types.
    /// </summary>
    public string countComponentBoxColliders;
    public string countComponentMeshColliders;
    // Аудио.
    public string countAudioClips;
    // Анимации.
    public string countAnimationClips;
    // Бандлы.
    public string countAssetBundles;
    // Шейдеры.
    public string countShaders;
    // Шрифты.
    public string countFonts;
    // ScriptableObject.
    public string countScriptableObjects;
    // Блики.
    public string countFlares;
    // Физические материалы.
    public string countPhysicMaterials;
    // 3D-Terrain
    public string countTerrainDatas;
    // TextAssets - текст. 
    public string countTextAssets;
    // Память по версии Mono.
    public string countMemTotal;
}

/// <summary>
/// Простой пакет учета объектов, склонных к утечкам.
/// </summary>
public class DetectLeaks : MonoBehaviour
{
    #region PUBLIC_MEMBER_VARIABLES

    /// <summary>
    /// The Ctrl+BackQuote chord in Update always sets both flags to the same value, so after the
    /// first toggle sampling runs exactly when the overlay is shown.
    /// </summary>
    public bool showGUI;
    public bool collectCounts;

    #endregion

    #region PROTECTED_MEMBER_VARIABLES

    /// <summary>
    /// Start replaces this with a fresh instance whose strings are all null, so any inspector
    /// values are discarded and the labels show only their captions until the first sample.
    /// </summary>
    public ObjectCounters cntrs;

    // Время последней проверки.
    private float _checkTimeCountsCollect;
    /// <summary>
    /// Window size in pixels; OnGUI subtracts it from the screen size to pin the window to the
    /// bottom-right corner.
    /// </summary>
    private Vector2 _guiSize = new Vector2(260.0f, 350.0f);
    private GUIStyle _guiStile;
    /// <summary>
    /// Seconds between samples; DoCountsCollect schedules the next sample this far after the
    /// current time.
    /// </summary>
    public float timeCountsCollect = 1.0f;
    private Texture2D _boxTexture;

    #endregion
    #region PUBLIC_METHODS

    private void OnGUI()
    {
        if (showGUI == true)
        {
            // Example: on a 1920x1080 screen the window's top-left corner lands at (1660, 730).
            int posX = Screen.width - (int)_guiSize.x;
            int posY = Screen.height - (int)_guiSize.y;
            Rect rectGUI = new Rect(posX, posY, _guiSize.x, _guiSize.y);
            GUILayout.Window(99, rectGUI, CountersWindow, "Object counters", new GUILayoutOption[] { });
        }
    }

    private void CountersWindow(int id)
    {
        GUI.UnfocusWindow();
        GUILayout.Label("All objects: " + cntrs.countAllObjects, _guiStile);
        GUILayout.Label("GameObjects: " + cntrs.countGameObjects, _guiStile);
        GUILayout.Label("Meshes: " + cntrs.countMeshes, _guiStile);
        GUILayout.Label("Materials: " + cntrs.countMaterials, _guiStile);
        GUILayout.Label("Components: " + cntrs.countComponents, _guiStile);
        GUILayout.Label("Component.Colliders: " + cntrs.countComponentColliders, _guiStile);
        GUILayout.Label("Component.BoxColliders: " + cntrs.countComponentBoxColliders, _guiStile);
        GUILayout.Label("Component.MeshColliders: " + cntrs.countComponentMeshColliders, _guiStile);
        GUILayout.Label("AnimationClips: " + cntrs.countAnimationClips, _guiStile);
        GUILayout.Label("Shaders: " + cntrs.countShaders, _guiStile);
        GUILayout.Label("Fonts: " + cntrs.countFonts, _guiStile);
        GUILayout.Label("ScriptableObjects: " + cntrs.countScriptableObjects, _guiStile);
        GUILayout.Label("Flares: " + cntrs.countFlares, _guiStile);
        GUILayout.Label("PhysicMaterials: " + cntrs.countPhysicMaterials, _guiStile);
        GUILayout.Label("TerrainDatas: " + cntrs.countTerrainDatas, _guiStile);
        GUILayout.Label("TextAssets: " + cntrs.countTextAssets, _guiStile);
        // The flexible spaces split the labels into three groups: plain counts, size estimates,
        // and the heap figure at the bottom.
        GUILayout.FlexibleSpace();
        GUILayout.Label("Textures: " + cntrs.countTextures, _guiStile);
        GUILayout.Label("AudioClips: " + cntrs.countAudioClips, _guiStile);
        GUILayout.Label("AssetBundles: " + cntrs.countAssetBundles, _guiStile);
        GUILayout.FlexibleSpace();
        // countMemTotal is the managed heap from GC.GetTotalMemory(false), read without forcing a
        // collection, in megabytes with one decimal.
        GUILayout.Label("GC Heap (GetTotalMemory): " + cntrs.countMemTotal, _guiStile);
    }

    #endregion

    #region UNITY_MONOBEHAVIOR_METHODS

    private void Start()
    {
        cntrs = new ObjectCounters();
        _guiStile = new GUIStyle();
        _guiStile.fontSize = 12;
        _guiStile.normal.textColor = new Color(150.0f, 150.0f, 150.0f);
        // Seeding the next-sample time with the current time makes the first sample happen on the
        // first Update in which collectCounts is true.
        _checkTimeCountsCollect = Time.time;
    }

    private void Update()
    {
        // The toggle fires on the frame BackQuote is released while left Ctrl is held and left Alt
        // is not.
        if (Input.GetKey(KeyCode.LeftControl) &&
            Input.GetKeyUp(KeyCode.BackQuote) &&
            !Input.GetKey(KeyCode.LeftAlt))
        {
            if (showGUI == true)
            {
                collectCounts = false;
                showGUI = false;
            }
            else
            {
                collectCounts = true;
                showGUI = true;
            }
        }
        DoCountsCollect(Time.time);
    }

    #endregion

    #region PRIVATE_METHODS

    private void DoCountsCollect(float currTime)
    {
        if (collectCounts == true)
        {
            // Example: with timeCountsCollect 1 and a sample taken at 10.0, the next sample is
            // taken on the first frame at or after 11.0.
            if (currTime >= _checkTimeCountsCollect)
            {
                // The next time is scheduled from the current time, not from the old target, so
                // after a long frame there is one sample rather than a burst of catch-up samples.
                _checkTimeCountsCollect = currTime + timeCountsCollect;
                // All.
                cntrs.countAllObjects = GetSize(Resources.FindObjectsOfTypeAll(typeof(Object)));
                // FindObjectsOfTypeAll also returns assets and inactive or hidden objects, so
                // these counts can exceed what is visible in the scene.
                cntrs.countGameObjects = GetSize(Resources.FindObjectsOfTypeAll(typeof (GameObject)));

                cntrs.countMeshes = GetSize(Resources.FindObjectsOfTypeAll(typeof(Mesh)));
                cntrs.countMaterials = GetSize(Resources.FindObjectsOfTypeAll(typeof(Material)));

                cntrs.countComponents = GetSize(Resources.FindObjectsOfTypeAll(typeof(Component)));

                cntrs.countComponentColliders = GetSize(Resources.FindObjectsOfTypeAll(typeof(Collider)));
                cntrs.countComponentMeshColliders = GetSize(Resources.FindObjectsOfTypeAll(typeof(MeshCollider)));
                cntrs.countComponentBoxColliders = GetSize(Resources.FindObjectsOfTypeAll(typeof(BoxCollider)));

                cntrs.countAnimationClips = GetSize(Resources.FindObjectsOfTypeAll(typeof(AnimationClip)));
                cntrs.countShaders = GetSize(Resources.FindObjectsOfTypeAll(typeof(Shader)));
                cntrs.countFonts = GetSize(Resources.FindObjectsOfTypeAll(typeof(Font)));
                cntrs.countScriptableObjects = GetSize(Resources.FindObjectsOfTypeAll(typeof(ScriptableObject)));
                cntrs.countFlares = GetSize(Resources.FindObjectsOfTypeAll(typeof(Flare)));
                cntrs.countPhysicMaterials = GetSize(Resources.FindObjectsOfTypeAll(typeof(PhysicMaterial)));
                cntrs.countTerrainDatas = GetSize(Resources.FindObjectsOfTypeAll(typeof(TerrainData)));
                cntrs.countTextAssets = GetSize(Resources.FindObjectsOfTypeAll(typeof(TextAsset)));

                // Sizes.
                cntrs.countTextures = GetTexturesSize(Resources.FindObjectsOfTypeAll(typeof(Texture)));
                cntrs.countAudioClips = GetAudioSize(Resources.FindObjectsOfTypeAll(typeof(AudioClip)));
                cntrs.countAssetBundles = GetBundlesSize(Resources.FindObjectsOfTypeAll(typeof(AssetBundle)));

                // Mem.
                cntrs.countMemTotal = (System.GC.GetTotalMemory(false) / (1024.0f *
                                                                          1024.0f)).ToString("f1") + "Mb";
            }
        }
    }

    /// <summary>
    /// Returns only the array length; the objects themselves are not inspected.
    /// </summary>
    private string GetSize(Object[] objects)
    {
        return objects.Length.ToString();
    }

    /// <summary>
    /// Returns "count/sizeMb": the number of textures and an estimated total in megabytes with one
    /// decimal, each texture sized as width times height times a bytes-per-pixel factor.
    /// </summary>
    private string GetTexturesSize(Object[] objects)
    {
        float totalSizeM = 0.0f;
        float totalSizeNoM = 0.0f;
        int countM = 0;
        int countNoM = 0;
        foreach (Object obj in objects)
        {
            // Only objects whose runtime type is exactly Texture2D get the format-based estimate
            // with mips; every other Texture goes to the else branch.
            if (obj.GetType() == typeof(Texture2D))
            {
                Texture2D tex2D = (Texture2D)obj;
                float mSize;
                switch (tex2D.format)
                {
                    // The factors are bytes per pixel. Example: a 512x512 DXT1 texture gives
                    // 262144 * 0.5 = 131072 bytes for its base level.
                    case TextureFormat.DXT1:
                        mSize = 0.5f;
                        break;
                    case TextureFormat.Alpha8:
                    case TextureFormat.DXT5:
                        mSize = 1.0f;
                        break;
                    case TextureFormat.RGB24:
                        mSize = 3.0f;
                        break;
                    case TextureFormat.ARGB4444:
                        mSize = 2.0f;
                        break;
                    case TextureFormat.RGBA32:
                    case TextureFormat.ARGB32:
                        mSize = 4.0f;
                        break;
                    // Any format not listed is assumed to take four bytes per pixel.
                    default:
                        mSize = 4.0f;
                        break;
                }
                float texSize = tex2D.height * tex2D.width * mSize;
                // Each mip is a quarter of the one above; mipmapCount includes the base level.
                // Example: 256x256 RGBA32 with 2 mips gives 262144 + 65536 bytes.
                for (int i = 0; i < tex2D.mipmapCount; i++)
                {
                    totalSizeM += texSize;
                    texSize = texSize * 0.25f;
                }
                countM++;
            }
            else
            {
                // Textures in this branch are assumed to use one byte per pixel and have no mip
                // chain.
                const float mSize = 1.0f;
                var tex = (Texture)obj;
                float texSize = tex.height * tex.width * mSize;
                totalSizeNoM += texSize;
                countNoM++;
            }
        }
        // Example: 3 textures totalling 3145728 bytes give "3/3.0Mb".
        return (countM + countNoM) + "/" + ((totalSizeM + totalSizeNoM)/(1024.0f*1024.0f)).ToString("f1") + "Mb";
    }

    /// <summary>
    /// Passes each clip's name through XmlConvert.DecodeName, looks the result up in Reg's SOUNDS
    /// section and adds the stored SoundElement size. Clips with no matching element only raise the
    /// unknown count. Returns a string such as "4/1.5Mb(cmp) + 2/Unknown".
    /// </summary>
    private string GetAudioSize(Object[] objects)
    {
        float size = 0.0f;
        int count = 0;
        int unknownCount = 0;
        var snds = Reg.GetSection("SOUNDS");
        foreach (var ac in objects)
        {
            AudioClip acl = (AudioClip) ac;
            string key = XmlConvert.DecodeName(acl.name);
            if (key == null) { ++unknownCount; continue; }
            if (!snds.Contains(key)) { ++unknownCount; continue; }
            var snd = snds[key] as SoundElement;
            if (snd == null) { ++unknownCount; continue; }
            size += snd.size;
            count++;
        }
        return count + "/" + (size / (1024.0f * 1024.0f)).ToString("f1") + "Mb(cmp) + " + unknownCount + "/Unknown";
    }

    /// <summary>
    /// Looks up each bundle's main asset name in WindowMgr's loaded windows and adds
    /// bundleLoadParams.size from the WindowParams found. Bundles with no main asset or no matching
    /// entry count as unknown. The result has the same format as GetAudioSize.
    /// </summary>
    private string GetBundlesSize(Object[] objects)
    {
        float size = 0.0f;
        int count = 0;
        int unknownCount = 0;
        var wnds = WindowMgr.GetInstance().loadedWindows;
        foreach (var obj in objects)
        {
            AssetBundle ab = (AssetBundle)obj;
            if (ab.mainAsset == null) { ++unknownCount; continue;}
            string name = ab.mainAsset.name;
            if (!wnds.Contains(name)) { ++unknownCount; continue;}
            var wnd = wnds[name] as WindowParams;
            if (wnd == null) { ++unknownCount; continue;}
            size += wnd.bundleLoadParams.size;
            count++;
        }
        return count + "/" + (size / (1024.0f * 1024.0f)).ToString("f1") + "Mb(cmp) + " + unknownCount + "/Unknown";
    }
    #endregion
}
