/*
 * Kit exposes the textures and KitElementAsset arrays of a KitAsset through read-only properties,
 * and picks elements from them either at random or by index. On Load it parses the asset's JSON
 * metadata into a KitMetadata. KitMetadata and MetadataElement read values from that tree by
 * KitObjectType section and "Elem" index key, falling back to fixed defaults when a node or key is
 * absent. Load needs asset to be set first, and the KitAsset constructor does both steps.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Kits;

namespace Kits
{

    /// <summary>
    /// Each value is a key of KitMetadata.typeToString, which maps it to the name of a top-level
    /// section in the metadata JSON.
    /// </summary>
    public enum KitObjectType
    {
        Obstacle, Element, BigElement , Road, Background, BackgroundElement
    }

}

public class Kit
{
    /// <summary>
    /// Every texture and element property below dereferences this field, so asset must be non-null
    /// before any of them is read.
    /// </summary>
    public KitAsset asset;

    public Sprite[] obstacleAtlas;
    public Sprite[] elementAtlas;
    public Sprite[] bgElements;
    public TextAsset metadataJson;
    public KitMetadata kitMetadata;
    

    public Texture Ritual { get { return asset.ritual; }}
    public Texture RoadLeft { get { return asset.roadLeft; }}
    public Texture RoadCenter { get { return asset.roadCenter; }}
    public Texture RoadRight { get { return asset.roadRight; } }
    public Texture BorderLeft { get { return asset.borderLeft; } }
    public Texture BorderRight { get { return asset.borderRight; } }
    public Texture NoBorderLeft { get { return asset.noBorderLeft; } }
    public Texture NoBorderRight { get { return asset.noBorderRight; } }
    public Texture BgClose {  get { return asset.layerClose; }}
    public Texture BgFar {  get { return asset.layerFar; }}
    public Texture BgMattePaint { get { return asset.background; } }

    public KitElementAsset[] ObstaclesFrontSmall { get { return asset.obstaclesFrontSmall; } }
    public KitElementAsset[] ObstaclesFrontMedium { get { return asset.obstaclesFrontMedium; } }
    public KitElementAsset[] ObstaclesFrontLarge { get { return asset.obstaclesFrontLarge; } }
    public KitElementAsset[] ObstaclesBackSmall { get { return asset.obstaclesBackSmall;} }
    public KitElementAsset[] ObstaclesBackMedium { get { return asset.obstaclesBackMedium; } }
    public KitElementAsset[] ObstaclesMoving { get { return asset.obstaclesMoving; } }
    
    public KitElementAsset[] PropSmall { get { return asset.scenerySmall; } }
    public KitElementAsset[] PropLarge { get { return asset.sceneryLarge; } }
    public KitElementAsset[] PropMoving { get { return asset.sceneryMoving; } }

    public KitElementAsset[] GiantElement { get { return asset.giantElement; } }
    public void Unload()
    {
        // Calls Unity's project-wide unload of unreferenced assets. It does not touch this kit's
        // fields; Clear is the method that drops them.
        Resources.UnloadUnusedAssets();
    }

    public void Load()
    {
        // After Load, kitMetadata is never null: a missing asset or missing metaData still
        // produces a KitMetadata, built from an empty string.
        metadataJson = asset != null ? asset.metaData : null;
        if (metadataJson != null)
            kitMetadata = new KitMetadata(metadataJson.text);
        else
            kitMetadata = new KitMetadata(string.Empty);
    }

    /// <summary>
    /// kitName, level and shortLevel are not used; asset stays null, so the kit has no metadata.
    /// </summary>
    public Kit(string kitName, string level, string shortLevel)
    {
        Load();
    }

    /// <summary>
    /// Leaves asset and kitMetadata unset. Assign asset and call Load before using the kit.
    /// </summary>
    public Kit() { }

    public Kit(KitAsset kit)
    {
        // A null kit only logs a warning and returns, leaving asset and kitMetadata null.
        if (kit == null)
        {
            Debug.LogWarning("Invalid Kit");
            return;
        }
        asset = kit;
        Load();
    }
    
    /// <summary>
    /// Size selects the front-obstacle array: 5 means large, 2 means medium, and any other value
    /// (including the default 1) means small.
    /// </summary>
    public KitElementAsset RandomSmallObstacle(int size = 1)
    {
        switch (size)
        {
            case 5: return ObstaclesFrontLarge.RandomElement();
            case 2: return ObstaclesFrontMedium.RandomElement();
            default: return ObstaclesFrontSmall.RandomElement();
        }
    }

    public KitElementAsset RandomMovingObstacle()
    {
        return ObstaclesMoving.RandomElement();
    }

    /// <summary>
    /// For back obstacles, only size 2 selects medium. Every other size, including 5, falls back to
    /// small.
    /// </summary>
    public KitElementAsset RandomBigObstacle(int size = 2)
    {
        switch (size)
        {
            case 2: return ObstaclesBackMedium.RandomElement();
            default: return ObstaclesBackSmall.RandomElement();
        }
    }

    public KitElementAsset RandomPropSmall()
    {
        return PropSmall.RandomElement();
    }

    public KitElementAsset RandomPropLarge()
    {
        return PropLarge.RandomElement();
    }

    public KitElementAsset RandomPropMoving()
    {
        return PropMoving.RandomElement();
    }

    public KitElementAsset RandomGiant()
    {
        return GiantElement.RandomElement();
    }

    /// <summary>
    /// An index past the end falls back to element 0; for example, index 7 on a 3-element array
    /// returns element 0. Only an empty array gives null, with a warning.
    /// </summary>
    public KitElementAsset SpecificMovingObstacle(int index)
    {
        if (index < ObstaclesMoving.Length)
            return ObstaclesMoving[index];
        if (ObstaclesMoving.Length > 0)
            return ObstaclesMoving[0];
        Debug.LogWarning("Moving obstacle index out of range! " + index);
        return null;
    }

    /// <summary>
    /// Uses the same size mapping as RandomBigObstacle and the same fallback to element 0. The
    /// break is reached only when the chosen array is empty.
    /// </summary>
    public KitElementAsset SpecificBigObstacle(int index, int size = 2)
    {
        switch (size)
        {
            case 2:
                if (index < ObstaclesBackMedium.Length)
                    return ObstaclesBackMedium[index];
                if (ObstaclesBackMedium.Length > 0)
                    return ObstaclesBackMedium[0];
                break;
            default:
                if (index < ObstaclesBackSmall.Length)
                    return ObstaclesBackSmall[index];
                if (ObstaclesBackSmall.Length > 0)
                    return ObstaclesBackSmall[0];
                break;
        }
        Debug.LogWarning("Obstacle index out of range! " + index);
        return null;
    }

    /// <summary>
    /// The default size here is 2 (medium), unlike RandomSmallObstacle, whose default resolves to
    /// small. Size 5 means large, and other values mean small.
    /// </summary>
    public KitElementAsset SpecificSmallObstacle(int index, int size = 2)
    {
        switch (size)
        {
            case 5:
                if (index < ObstaclesFrontLarge.Length)
                    return ObstaclesFrontLarge[index];
                if (ObstaclesFrontLarge.Length > 0)
                    return ObstaclesFrontLarge[0];
                break;
            case 2:
                if (index < ObstaclesFrontMedium.Length)
                    return ObstaclesFrontMedium[index];
                if (ObstaclesFrontMedium.Length > 0)
                    return ObstaclesFrontMedium[0];
                break;
            default:
                if (index < ObstaclesFrontSmall.Length)
                    return ObstaclesFrontSmall[index];
                if (ObstaclesFrontSmall.Length > 0)
                    return ObstaclesFrontSmall[0];
                break;
        }
        Debug.LogWarning("Obstacle index out of range! " + index);
        return null;
    }

    /// <summary>
    /// The prop and giant lookups below follow the same rule: an in-range index is used directly,
    /// otherwise element 0, and null with a warning only when the array is empty.
    /// </summary>
    public KitElementAsset SpecificPropSmall(int index)
    {
        if (index < PropSmall.Length)
            return PropSmall[index];
        if (PropSmall.Length > 0)
            return PropSmall[0];
        Debug.LogWarning("Prop small index out of range! " + index);
        return null;
    }

    public KitElementAsset SpecificPropLarge(int index)
    {
        if (index < PropLarge.Length)
            return PropLarge[index];
        if (PropLarge.Length > 0)
            return PropLarge[0];
        Debug.LogWarning("Prop large out of range! " + index);
        return null;
    }

    public KitElementAsset SpecificPropMoving(int index)
    {
        if (index < PropMoving.Length)
            return PropMoving[index];
        if (PropMoving.Length > 0)
            return PropMoving[0];
        Debug.LogWarning("Prop moving index out of range! " + index);
        return null;
    }

    public KitElementAsset SpecificGiantElement(int index)
    {
        if (index < GiantElement.Length)
            return GiantElement[index];
        if (GiantElement.Length > 0)
            return GiantElement[0];
        Debug.LogWarning("Big Element index out of range! " + index);
        return null;
    }

    /// <summary>
    /// After Clear, the texture and element properties cannot be read until asset is assigned
    /// again.
    /// </summary>
    public void Clear()
    {
        asset = null;
        obstacleAtlas = null;
        metadataJson = null;
        bgElements = null;
        kitMetadata = null;
    }
}

namespace Kits
{

    public class MetadataElement
    {
        /// <summary>
        /// May be null; every getter below then returns its default without reading anything.
        /// </summary>
        public JSONNode node;

        public MetadataElement(JSONNode node)
        {
            this.node = node;
        }

        /// <summary>
        /// An absent "Offset" key gives Vector3.zero. Otherwise array entries 0, 1 and 2 become x,
        /// y and z.
        /// </summary>
        public Vector3 Offset
        {
            get
            {
                if (node == null) return Vector3.zero;
                var n = node["Offset"];
                return n == null ? Vector3.zero : new Vector3(n[0].AsFloat, n[1].AsFloat, n[2].AsFloat);
            }
        }

        /// <summary>
        /// Same pattern as Offset, but the default is Vector3.one, so missing data leaves the size
        /// unchanged under multiplication.
        /// </summary>
        public Vector3 Scale
        {
            get
            {
                if (node == null) return Vector3.one;
                var n = node["Scale"];
                return n == null? Vector3.one: new Vector3(n[0].AsFloat, n[1].AsFloat, n[2].AsFloat);
            }
        }

        public float Speed
        {
            get
            {
                if (node == null) return 0;
                var n = node["Speed"];
                return n == null ? 0 : n.AsFloat;
            }
        }

        /// <summary>
        /// Defaults to 1, while Speed defaults to 0 and Flippable defaults to true.
        /// </summary>
        public float SpeedFactor
        {
            get
            {
                if (node == null) return 1;
                var n = node["SpeedFactor"];
                return n == null? 1 :n.AsFloat;
            }
        }

        public bool Flippable
        {
            get
            {
                if (node == null) return true;
                var n = node["Flippable"];
                return n == null ? true : n.AsBool;
            }
        }

        /// <summary>
        /// When node or the "Tiling" key is absent, the default is (1, 7.5). Otherwise the first
        /// two array entries are used.
        /// </summary>
        public Vector2 Tiling
        {
            get
            {
                if (node == null) return new Vector2(1, 7.5f);
                var n = node["Tiling"];
                return n == null ? new Vector2(1, 7.5f) : new Vector2(n[0].AsFloat, n[1].AsFloat);
            }
        }

        public JSONNode this[string key]
        {
            get
            {
                if (node == null) return null;
                return node[key];
            }
        }
        

    }

    public class KitMetadata
    {
        /// <summary>
        /// Parsed root of the kit JSON. The lookups below expect top-level sections named as in
        /// typeToString.
        /// </summary>
        public JSONNode node;
        
        public KitMetadata(string json)
        {
            node = JSON.Parse(json);
        }

        static Dictionary<KitObjectType, string> typeToString = new Dictionary<KitObjectType, string>
        {
            {KitObjectType.Obstacle, "Obstacles" },
            {KitObjectType.Element, "Elements" },
            {KitObjectType.BigElement, "BigElements" },
            {KitObjectType.Road, "Road" },
            {KitObjectType.Background, "Background" },
            {KitObjectType.BackgroundElement, "BackgroundElements" }
        };

        /// <summary>
        /// Element data sits at root[section]["Elem"+index]. For example, Obstacle with index 2
        /// reads root["Obstacles"]["Elem2"], and the result is wrapped even if that key is missing.
        /// </summary>
        public MetadataElement GetMetadata(KitObjectType type, int index = 0)
        {
            if (node == null) return new MetadataElement(null);
            return new MetadataElement(node[typeToString[type]]["Elem" + index]);
        }

        public JSONNode GetNode(KitObjectType type, string key)
        {
            if (node == null) return null;
            return node[typeToString[type]][key];
        }

        /// <summary>
        /// Unlike MetadataElement.Scale, this has no null check on n itself, so callers pass a real
        /// node.
        /// </summary>
        public Vector3 GetScale(JSONNode n)
        {
            if (n["Scale"] == null) return Vector3.one;
            float x = n["Scale"][0].AsFloat;
            float y = n["Scale"][1].AsFloat;
            float z = n["Scale"][2].AsFloat;
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Reads root[section][elemType + "Count"], defaulting to 8. For example, (Element, "Prop")
        /// reads root["Elements"]["PropCount"].
        /// </summary>
        public int GetCount(KitObjectType objectType, string elemType)
        {
            if (node == null) return 8;
            return node[typeToString[objectType]][elemType + "Count"] !=null ? node[typeToString[objectType]][elemType + "Count"].AsInt : 8;
        }

        /// <summary>
        /// A true side reads the "Left" curve and false reads "Right". Eleven height samples are
        /// converted by GameUtilities.HeightToDerivative, and with no parsed node the eleven zeros
        /// are converted instead.
        /// </summary>
        public float[] GetRoadCurve(bool side)
        {
            float[] curve = new float[11];
            if (node == null) return GameUtilities.HeightToDerivative(curve);
            var n = node[typeToString[KitObjectType.Road]][side?"Left":"Right"]["Curve"].AsArray;
            for (int i = 0; i < 11; i++)
                curve[i] = n[i].AsFloat;
            return GameUtilities.HeightToDerivative(curve);
        }

        /// <summary>
        /// Returns a whole section, or null when nothing was parsed.
        /// </summary>
        public JSONNode this[KitObjectType type]
        {
            get
            {
                if (node == null) return null;
                return node[typeToString[type]];
            }
        }
    }
}
