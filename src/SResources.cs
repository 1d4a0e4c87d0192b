/*
 * Caches textures, materials, sprites and audio clips under an integer key built from their
 * request arguments, so repeated Get calls with equal arguments return the same asset object,
 * which is created on the first request. The four dictionaries live on the singleton instance, and
 * the static Get methods reach them through Inst. OnUpdate passes each singleton update on to
 * every cached asset. LoadSpritesheet fills sprite entries from a loaded sheet. A separate cache
 * keeps formatted strings, and helpers build a water-tinted texture and a loaded-count summary for
 * debugging.
 */
using System.Collections.Generic;
using UnityEngine;




public class SResources : SSingleton<SResources>
{
    public const int									AutoUnloadTime = 30;

    		/// <summary>
    		/// Each cache maps the key from the matching GetHashCode overload to one asset object;
    		/// the code here adds entries but never removes them.
    		/// </summary>
    		private Dictionary<int, CAssetTexture>		m_dicoTextures = new Dictionary<int, CAssetTexture>();
    		private Dictionary<int, CAssetMaterial>		m_dicoMaterials = new Dictionary<int, CAssetMaterial>();
    		private Dictionary<int, CAssetSprite>		m_dicoSprites = new Dictionary<int, CAssetSprite>();
    		private Dictionary<int, CAssetAudioClip>	m_dicoAudioClip = new Dictionary<int, CAssetAudioClip>();

    /// <summary>
    /// These shared assets are requested while the class's static fields initialize, through the
    /// same caches, so a later GetSprite or GetMaterial call with equal arguments returns these
    /// same objects.
    /// </summary>
    public static CAssetSprite						m_spParticle = GetSprite("particles/particles", "particle");
    public static CAssetSprite						m_spCrack = GetSprite("particles/particles", "crack");
    public static CAssetSprite						m_spCrackDamage = GetSprite("particles/particles", "crack_damage");
    public static CAssetSprite						m_spElectricityLed = GetSprite("particles/particles", "electricity_led");
    public static CAssetSprite						m_spCrashedShip = GetSprite("items_specials", "crashed_ship");
    public static CAssetSprite						m_spCloudFront = GetSprite("particles/clouds_front");
    public static CAssetSprite						m_spCloudBack = GetSprite("particles/clouds_back");
    public static CAssetSprite						m_spHalo = GetSprite("particles/particles_big", "halo");
    public static CAssetMaterial                    m_matWater = GetMaterial("Water");
    public static CAssetMaterial                    m_matLava = GetMaterial("Lava");



    public static CAssetTexture GetTexture(string name, bool specialSurfacesTopWet = false)
    {
        CAssetTexture										asset = null;
        // The wet flag is passed as 1 or 0 to the float overload, so the wet and plain variants of
        // one name get separate entries.
        int													hashKey = SSingleton<SResources>.Inst.GetHashCode(name, specialSurfacesTopWet ? 1f : 0);

        // On a miss the asset is constructed and stored before it is returned; on a hit the stored
        // object is returned and no new one is built.
        if (SSingleton<SResources>.Inst.m_dicoTextures.TryGetValue(hashKey, out asset) == false)
        {
            CAssetTexture											newAsset = new CAssetTexture(name, specialSurfacesTopWet);

            SSingleton<SResources>.Inst.m_dicoTextures[hashKey] = newAsset;
            asset = newAsset;
        }

        return (asset);
    }


    public static CAssetMaterial GetMaterial(string materialName, string textureName = null)
    {
        CAssetMaterial										asset;
        // Two strings resolve to the string-and-Rect overload with an empty Rect; a null
        // textureName adds zero to the key.
        int													hashKey = SSingleton<SResources>.Inst.GetHashCode(materialName, textureName);

        if (SSingleton<SResources>.Inst.m_dicoMaterials.TryGetValue(hashKey, out asset) == false)
        {
            CAssetMaterial										newAsset = new CAssetMaterial(materialName, textureName);

            SSingleton<SResources>.Inst.m_dicoMaterials[hashKey] = newAsset;
            asset = newAsset;
        }

        return (asset);
    }


    public static CAssetSprite GetSprite(string textureName, string spriteName = null, Rect spriteRect = new Rect())
    {
        CAssetSprite										asset;
        // The key combines file, sprite name and rectangle, so the same sprite name with a
        // different Rect is a separate entry.
        int													hashKey = SSingleton<SResources>.Inst.GetHashCode(textureName, spriteName, spriteRect);

        if (SSingleton<SResources>.Inst.m_dicoSprites.TryGetValue(hashKey, out asset) == false)
        {
            CAssetSprite										newAsset = new CAssetSprite(textureName, spriteName, spriteRect);
            
            SSingleton<SResources>.Inst.m_dicoSprites[hashKey] = newAsset;
            asset = newAsset;
        }

        return (asset);
    }


    public static CAssetAudioClip GetAudioClip(string name)
    {
        CAssetAudioClip										asset;
        // Audio clips are keyed by name alone.
        int													hashKey = SSingleton<SResources>.Inst.GetHashCode(name);

        if (SSingleton<SResources>.Inst.m_dicoAudioClip.TryGetValue(hashKey, out asset) == false)
        {
            CAssetAudioClip										newAsset = new CAssetAudioClip(name);

            SSingleton<SResources>.Inst.m_dicoAudioClip[hashKey] = newAsset;
            asset = newAsset;
        }

        return (asset);
    }


    /// <summary>
    /// Formatted strings keyed by format and both numbers; entries are never removed.
    /// </summary>
    private Dictionary<int, string> m_dicoCachedTexts = new Dictionary<int, string>();

    /// <summary>
    /// Replaces "{1}" occurences with arg1, "{2}" with arg2 and caches it
    /// </summary>
    public static string GetCachedText(string textFormat, int arg1, int arg2 = 0)
    {
        // The int arguments convert to float, so this uses the float overload.
        int													hashKey = SSingleton<SResources>.Inst.GetHashCode(textFormat, arg1, arg2);
        string												text;
        SSingleton<SResources>.Inst.m_dicoCachedTexts.TryGetValue(hashKey, out text);
        
        // TryGetValue leaves text null on a miss, and stored strings come from Replace and are
        // never null, so null means not yet generated. Example: "Day {1} of {2}" with 3 and 7
        // gives "Day 3 of 7"; if arg2 is left at 0, "{2}" becomes "0".
        if (text == null)
        {
            string												generatedText = textFormat.Replace("{1}", arg1.ToString()).Replace("{2}", arg2.ToString());

            SSingleton<SResources>.Inst.m_dicoCachedTexts[hashKey] = generatedText;
            text = generatedText;
        }

        return text;
    }


													

    internal void LoadSpritesheet(CAssetSprite assetSprite)
    {
        // Loads every sprite of the sheet at once from the Resources folder under Textures.
        Sprite[]											sprites = Resources.LoadAll<Sprite>("Textures/" + assetSprite.Filename);

        for (int spriteId = 0;  spriteId < sprites.Length;  spriteId++)
        {
            // The key is built exactly as GetSprite(filename, spriteName) builds it with the
            // default Rect, so a sprite named crack in particles/particles lands on the entry
            // m_spCrack already holds; entries requested with a non-empty Rect are not matched.
            int												hashKey = GetHashCode(assetSprite.Filename, sprites[spriteId].name, new Rect());
            CAssetSprite									asset;

            if (SSingleton<SResources>.Inst.m_dicoSprites.TryGetValue(hashKey, out asset) == true)
            {
                // An existing entry keeps its object and only receives the Sprite, so references
                // handed out earlier see the loaded sprite.
                asset.Sprite = sprites[spriteId];
            }
            else
            {
                // Sprites in the sheet that were not requested yet are cached too, so a later
                // GetSprite for them finds a filled entry.
                CAssetSprite									newAsset = new CAssetSprite(assetSprite.Filename, sprites[spriteId].name);
                
                newAsset.Sprite = sprites[spriteId];
                
                SSingleton<SResources>.Inst.m_dicoSprites[hashKey] = newAsset;
                asset = newAsset;
            }
        }
    }


    


    internal Texture2D GenerateTxSurfacesTopWet()
    {
        Debug.Log("- Creating wet surface tops texture...\n");
        
        // Reads the pixels of the plain surface tops texture, fetched through the cache.
        Texture2D texAssetSurfaceTops = GetTexture("surfaces/_surface_tops").Texture as Texture2D;
        Color32 colorWater = GColors.m_colorWater;
        Color32[] pixelsSurfaceTops = texAssetSurfaceTops.GetPixels32();

        for (int pixIndex = 0;  pixIndex < pixelsSurfaceTops.Length;  pixIndex++)
        {
            // Colour comes from the water colour and only the source alpha is kept, halved: alpha
            // 200 becomes 100, and fully transparent pixels stay transparent.
            pixelsSurfaceTops[pixIndex] = new Color32(colorWater.r, colorWater.g, colorWater.b, (byte)(pixelsSurfaceTops[pixIndex].a * 0.5f));
        }

        // Same size and format as the source; false requests no mipmaps, and Apply uploads the
        // changed pixels.
        Texture2D texGenerated = new Texture2D(texAssetSurfaceTops.width, texAssetSurfaceTops.height, texAssetSurfaceTops.format, false);
        
        texGenerated.SetPixels32(pixelsSurfaceTops);
        texGenerated.Apply();

        return (texGenerated);
    }

    internal string GetDicosDebug()
    {
        // Appends one "Name=loaded/total " section per cache, for example "Textures=3/5 ".
        string										output = "\nResources loaded:";

        output += GetDebugDicoResources("Textures", m_dicoTextures);
        output += GetDebugDicoResources("Materials", m_dicoMaterials);
        output += GetDebugDicoResources("Sprites", m_dicoSprites);
        output += GetDebugDicoResources("AudioClips", m_dicoAudioClip);

        return output;
    }


    // PRIVATE METHODS
    protected override void OnUpdate()
    {
        // Forwards the update to every cached asset, textures first, then materials, sprites and
        // audio clips.
        UpdateDicos(m_dicoTextures);
        UpdateDicos(m_dicoMaterials);
        UpdateDicos(m_dicoSprites);
        UpdateDicos(m_dicoAudioClip);
    }

    private void UpdateDicos<T>(Dictionary<int, T> dicoAssets) where T : CAsset
    {
        Dictionary<int, T>.Enumerator				enumeratorAssets = dicoAssets.GetEnumerator();

        while (enumeratorAssets.MoveNext())
        {
            // This enumerates the dictionary directly, so an asset's OnUpdate must not add or
            // remove entries in this dictionary while the loop runs.
            enumeratorAssets.Current.Value.OnUpdate();
        }
    }


    private int GetHashCode(string name)
    {
        int											filenameHashCode = name.GetHashCode();

        return (filenameHashCode);
    }


    private int GetHashCode(string name, string nameOptional, Rect rect = new Rect())
    {
        int											filenameHashCode = name.GetHashCode();

        // Each part is folded in by multiplying the running value by 23 and adding the part's
        // hash; a null second name contributes zero, and overflow wraps because the arithmetic is
        // unchecked by default.
        filenameHashCode = filenameHashCode * 23 + ((nameOptional != null) ? nameOptional.GetHashCode() : 0);
        filenameHashCode = filenameHashCode * 23 + rect.x.GetHashCode();
        filenameHashCode = filenameHashCode * 23 + rect.y.GetHashCode();
        filenameHashCode = filenameHashCode * 23 + rect.width.GetHashCode();
        filenameHashCode = filenameHashCode * 23 + rect.height.GetHashCode();

        return (filenameHashCode);
    }


    private int GetHashCode(string name, float arg1, float arg2 = 0f)
    {
        int											filenameHashCode = name.GetHashCode();

        filenameHashCode = filenameHashCode * 23 + arg1.GetHashCode();
        filenameHashCode = filenameHashCode * 23 + arg2.GetHashCode();

        return filenameHashCode;
    }

    private string GetDebugDicoResources<T>(string name, Dictionary<int, T> dicoAssets) where T : CAsset
    {
        int											loadedAssets = 0;
        Dictionary<int, T>.Enumerator				enumeratorAssets = dicoAssets.GetEnumerator();

        while (enumeratorAssets.MoveNext())
        {
            // Counts only entries whose asset reports loaded, while Count gives the total
            // including unloaded ones.
            loadedAssets += enumeratorAssets.Current.Value.IsAssetLoaded() ? 1 : 0;
        }

        return (name + "=" + loadedAssets + "/" + dicoAssets.Count + " ");
    }
}
