/*
 * Describes promoted apps and picks among them by weight. PromoData holds one app's store
 * identifiers, platform flags and bundle asset names, plus tracking codes filled in at runtime.
 * ProbabilitySet keeps parallel objects and weightings lists whose first count entries are live,
 * with weightings treated as percentages totalling 100. PromoDataObject stores one such set as an
 * asset, and the GetRandom overloads turn a roll between 0 and 100 into an index by subtracting
 * the weights in order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Records which asset type a string field names; that string is later passed to LoadAsset on the
/// bundle.
/// </summary>
public class ObjectNameAttribute : PropertyAttribute
{
    public System.Type type;
    public ObjectNameAttribute(System.Type _type)
    {
      type = _type;
    }
}

[System.Serializable]
public class PromoData
{
    [Header("Name is only used for sorting and display in editor.")]
    public string appName= "GAMENAME";
    public string iOSBundleID = "com.veltenorstudios.APP";

    public string appleID = "#############";
    public string androidBundleID  = "com.veltenorstudios.APP";

    public bool iOS = true;
    public bool android = false;

    [ObjectName(typeof(Sprite))]
    public string bannerSprite;
    [ObjectName(typeof(Sprite))]
    public string promoPanelSprite;
    [ObjectName(typeof(Sprite))]
    public string smallIconSprite;
    [ObjectName(typeof(AnimatedTextureData))]
    public string animatedIconTexture;
    public string videoClipName;
    /// <summary>
    /// Unity does not serialise Dictionary fields, so this stays null in the asset until
    /// UpdateBundleInfo fills it, keyed by app identifier.
    /// </summary>
    public Dictionary<string, string> tenjinCodes;

    public string GetPlatformDependantBundleID()
    {
        // Always the Android ID, whatever platform is running.
        return androidBundleID;
    }

    public string GetPlatformDependantURL()
    {
        return string.Empty;
    }

    public bool GetPlatformSupport()
    {
        // Support is read from the android flag alone.
        return android;
    }

    public bool IsVideoAvailable()
    {
        string filePath = CrossPromoBundleLoader.inst.VideoFileLocation(videoClipName);
        // File.Exists returns false, not an exception, for a missing or invalid path.
        return File.Exists(filePath);
    }
}

[System.Serializable]
public class PromoDataProbabilitySet : ProbabilitySet<PromoData>
{
    /// <summary>
    /// Gives the generic set a concrete type for the asset field below.
    /// </summary>
    public PromoDataProbabilitySet(PromoData _data) : base(_data)
    { }
}

[CreateAssetMenu(fileName = "Data", menuName = "AdDataScriptable", order = 1)]
public class PromoDataObject : ScriptableObject
{
    public PromoDataProbabilitySet adInfo;
}

[System.Serializable]
public class ProbabilitySet<T>
{
    /// <summary>
    /// Number of live entries; Add trims both lists to it, and the loops index both lists up to it.
    /// </summary>
    public int count;
    public List<T> objects = new List<T>();

    [DelayedAttribute]
    public List<float> weightings = new List<float>();

    /// <summary>
    /// When this is 0 or more, the GetRandom overloads return it without rolling, unless told to
    /// ignore it.
    /// </summary>
    public int forcedOption = -1;

    public float overflow;

    public ProbabilitySet(T _startItem)
    {
        count = 1;
        objects.Add(_startItem);
        // A single starting item carries the full 100.
        weightings.Add(100);
    }

    public void Add(T newObject)
    {
        count++;
        objects.Add(newObject);
        // New entries start at weight 0, so the total stays 100 and the new item is never picked
        // until it is re-weighted.
        weightings.Add(0);
        // Trims lists that had grown past count, keeping them parallel.
        while (objects.Count > count)
        {
            objects.RemoveAt(objects.Count - 1);
        }
        while (weightings.Count > count)
        {
            weightings.RemoveAt(weightings.Count - 1);
        }
    }

    public void Remove()
    {
        if (count > 0)
        {
            count--;
            objects.RemoveAt(count);
            // The removed last weight is folded into item 0 to keep the total; e.g. [60,40]
            // becomes [100].
            weightings[0] += weightings[count];
            weightings.RemoveAt(count);
        }
    }

    public void RemoveAt(int i)
    {
        if (count > 0 && count >= i - 1)
        {
            count--;
            objects.RemoveAt(i);
            weightings.RemoveAt(i);
            // The remaining weights are rescaled to fill the gap left by the removed one.
            ValidateWeightings();
        }
    }

    public void ValidateWeightings()
    {
        // unweightedWeight ends as 100 minus the current total, and it is negative when the total
        // exceeds 100.
        float unweightedWeight = 100;
        float totalWeighting = 0;
        for (int i = 0; i < count; i++)
        {
            unweightedWeight -= weightings[i];
            totalWeighting += weightings[i];

        }
        for (int i = 0; i < count; i++)
        {
            // With every weighting at zero the free weight is shared evenly.
            float extraWeight = totalWeighting > 0 ? weightings[i] / totalWeighting : 1f / count;
            // Each item gains a share of the gap in proportion to its weight. Example: [50,20]
            // after removing a 30 leaves a gap of 30; item 0 gains 30·50/70≈21.43 and item 1 gains
            // 8.57, giving 71.43 and 28.57.
            extraWeight = unweightedWeight * extraWeight;
            weightings[i] += extraWeight;
        }

    }

    public void EvenlyDistribute()
    {
        // e.g. 3 items get 33.33 each; with a count of 0 the loop does nothing.
        float weight = 100f / count;

        for (int i = 0; i < count; i++)
        {
            weightings[i] = weight;
        }
    }

    public int GetRandom(bool ignoreForcedOption = false)
    {
        if (!ignoreForcedOption && forcedOption >= 0) return forcedOption;
        // Example with [50,30,20]: a roll of 65 leaves 15 after item 0 and -15 after item 1, so
        // index 1 is chosen. A roll never pushed below zero, such as exactly 100 with weights
        // totalling 100, falls through to 0.
        float rand = Random.Range(0f, 100f);
        for (int i = 0; i < count; i++)
        {
            rand -= weightings[i];
            if (rand < 0)
            {
                return i;
            }
        }
        return 0;
    }

    public T GetRandom(out int index, bool ignoreForcedOption = false)
    {
        if (!ignoreForcedOption)
        {
            // index is set before the check, so it holds forcedOption on the early return and is
            // overwritten below otherwise.
            index = forcedOption;
            if (forcedOption >= 0) return objects[forcedOption];
        }

        float rand = Random.Range(0f, 100f);
        for (int i = 0; i < count; i++)
        {
            rand -= weightings[i];
            if (rand < 0)
            {
                index = i;
                return objects[i];
            }
        }
        // -1 flags that no weight used up the roll; objects[0] is still returned, so callers must
        // test the index.
        index = -1;
        return objects[0];
    }

    public T GetRandom(out int index, bool ignoreForcedOption = false, params int[] indicesToIgnore)
    {
        if (!ignoreForcedOption)
        {
            index = forcedOption;
            if (forcedOption >= 0) return objects[forcedOption];
        }

        //Check percentage weight of ignored indices
        float indicesToIgnoreWeight = 100.0f;
        // Here count is a loop-local holding the ignore list's length; the next loop reads the
        // field count.
        for (int i = 0, count = indicesToIgnore.Length; i < count; i++)
        {
            indicesToIgnoreWeight -= weightings[indicesToIgnore[i]];
        }

        float rand = Random.Range(0, indicesToIgnoreWeight);
        for (int i = 0; i < count; i++)
        {
            //Skip ignored indices
            if (System.Array.IndexOf(indicesToIgnore, i) != -1) continue;

            rand -= weightings[i];
            if (rand < 0)
            {
                index = i;
                return objects[i];
            }
        }

        index = -1;
        return objects[0];
    }
}
