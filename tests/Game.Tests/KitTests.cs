// Job 7: visual kits from asset bundles: list, download and load bundles, load a kit, a built-in level, the kit previewer.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Kits;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests how kit and level bundles are found, downloaded, loaded and shown, driving a headless
/// scene frame by frame until a condition holds or a time limit runs out. Helpers write a manifest
/// and zipped bundles into the shipped folder, the persistent cache or a StandInServer folder, then
/// start an AssetBundleManager and wait on its coroutines. The bundle tests check how bundles are
/// sorted into shipped, local and missing lists, which HTTP requests go out, and how references
/// keep bundles loaded. The previewer tests build a KitPreviewer scene by hand, press keys and read
/// material, transform and animator state after each cross-fade. Most tests end by checking that
/// the run logged no exceptions.
/// </summary>
public class KitTests : GameTest
{
    /// <summary>
    /// Every name here maps to the same placeholder PNG in KitBundle, and that PNG is named after
    /// the kit, so a test can tell which kit a material or road slot shows just by reading the
    /// texture name.
    /// </summary>
    static readonly string[] Textures = { "ritual", "roadLeft", "roadCenter", "roadRight", "borderLeft", "borderRight", "noBorderLeft", "noBorderRight", "layerClose", "layerFar", "background" };

    /// <summary>
    /// The manager is asked for this mixed-case path, but a bundle lists its assets in lower case,
    /// as the check on GetAllAssetNames shows.
    /// </summary>
    static string KitPath(string kit) => "Assets/Kits/" + kit + "/_KIT.asset";
    /// <summary>
    /// The game's own bundles and manifest sit here, beside the data folder, and count as shipped.
    /// </summary>
    static string Shipped => Path.Combine(Application.dataPath, "..", "AssetBundles");
    /// <summary>
    /// Downloaded bundles are written here, and any bundle found here counts as local.
    /// </summary>
    static string Cache => Path.Combine(Application.persistentDataPath, "AssetBundles");

    static void Put(string folder, string name, byte[] data)
    {
        // Creating the folder first lets Put write into a folder that does not exist yet; an
        // existing file of the same name is overwritten.
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, name), data);
    }

    // The shipped manifest bundle; "a:b" is bundle a depending on b.
    static byte[] Manifest(params string[] bundles) => Zip(("assetbundlemanifest", "{\"bundles\":{" + string.Join(",", bundles.Select(b =>
        "\"" + b.Split(':')[0] + "\":{\"hash\":\"1\",\"dependencies\":[" + string.Join(",", b.Split(':').Skip(1).Select(d => "\"" + d + "\"")) + "]}")) + "}}"));

    // Kit metadata whose values all grow with n.
    static string Meta(int n) => ("{'Road':{" +
        "'Left':{'Curve':[0,0,0,0,0,0,0,0,0,#,##],'Tilt':#,'Scale':[1,1,##],'Offset':[#,0,0],'Tiling':[1,#],'SpeedFactor':#}," +
        "'Right':{'Curve':[##,#,0,0,0,0,0,0,0,0,0],'Tilt':##,'Scale':[1,#,1],'Offset':[0,0,#]}," +
        "'Center':{'Tiling':[#,1],'SpeedFactor':##},'BorderLeft':{'Scale':[#,1,1]},'NoBorderRight':{'Offset':[0,#,0]}," +
        "'Curvature':[0.00#,0,0.0##]},'Background':{'Animation':'Bg#'}," +
        "'Obstacles':{'Elem1':{'Offset':[0,0.#,0],'Scale':[#,#,#],'Speed':##,'Flippable':false},'SmallCount':#}}")
        .Replace('\'', '"').Replace("##", (2 * n).ToString()).Replace("#", n.ToString());

    // A kit bundle: the kit asset, its obstacles and giant, blank placeholder art and, given one, its metadata.
    static byte[] KitBundle(string kit, string meta, float transition = 1)
    {
        // The metaData key is added only when metadata is given, so KitBundle(kit, null) builds a
        // kit with no metadata, which the default-road test relies on.
        string asset = "{" + string.Join(",", Textures.Select(t => "\"" + t + "\":\"" + kit + ".png\"")) +
            ",\"obstaclesFrontSmall\":[\"rock\",\"bush\"],\"obstaclesFrontLarge\":[\"tower\"],\"giantElement\":[\"whale\"]" +
            ",\"transitionDuration\":" + transition + ",\"colorAnimation\":\"Color_" + kit + "\"" + (meta != null ? ",\"metaData\":\"meta.txt\"" : "") + "}";
        // meta.txt goes into every bundle, empty when meta is null, but only the asset's metaData
        // key points at it. rock.asset carries the offset, speed factor and looping sprite checked
        // later, while bush, tower and whale are empty.
        return Zip((KitPath(kit), asset), (kit + ".png", new Texture2D(2, 2).EncodeToPNG()), ("meta.txt", meta ?? ""),
            ("rock.asset", "{\"Offset\":{\"x\":0,\"y\":0.5,\"z\":0},\"speedFactor\":1.5,\"baseVisual\":{\"sprites\":[\"" + kit + ".png\"],\"loop\":true}}"),
            ("bush.asset", "{}"), ("tower.asset", "{}"), ("whale.asset", "{}"));
    }

    // Vectors as the engine compares them (==, within a small distance).
    static void Near(params (Vector3 expected, Vector3 actual)[] pairs)
    {
        // Unity's Vector3 == allows a small distance, so a computed position such as -2.75 still
        // matches, and a failure message prints both vectors.
        foreach (var (e, a) in pairs) Assert.True(e == a, e + " != " + a);
    }

    static AssetBundleManager StartManager(string server, params string[] baseBundles)
    {
        AssetBundleManager manager = null;
        // The manager's fields are set in the same build callback that adds the component, so they
        // are in place before Headless runs any frame.
        Headless.BuildScene(() =>
        {
            manager = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
            manager.baseBundles = baseBundles;
            // This path prefix is what the server sees, giving request lines such as "GET
            // /GameContent/AssetBundles/kit03".
            manager.serverUrl = server + "/GameContent/AssetBundles/";
        });
        return manager;
    }

    static Kit LoadKit(AssetBundleManager manager, string bundle, string kit)
    {
        Kit k = new Kit();
        // LoadKit only fills k.asset, which can take frames. The helper waits up to 3 seconds for
        // it and then calls Load, which needs the asset to be present; the assert fails if it
        // never arrives.
        manager.StartCoroutine(manager.LoadKit(bundle, KitPath(kit), k));
        Assert.True(Headless.RunUntil(() => k.asset != null, 3));
        k.Load();
        return k;
    }

    [Fact]
    public void ManagerListsBundlesAndDownloadsTheMissingBaseBundles()
    {
        using (StandInServer server = new StandInServer(Path.Combine(DataFolder, "server")))
        {
            // kit01 is shipped, kit02 is only in the cache, kit03 is only on the server and kit04
            // is nowhere. kit01 and kit03 are base bundles, so only kit03 has to be fetched.
            Put(Shipped, "AssetBundles", Manifest("kit01", "kit02", "kit03", "kit04"));
            Put(Shipped, "kit01", KitBundle("kit01", null));
            Put(Cache, "kit02", KitBundle("kit02", null));
            Put(Path.Combine(server.Folder, "AssetBundles"), "kit03", KitBundle("kit03", null));
            AssetBundleManager manager = StartManager(server.Url, "kit01", "kit03");

            // When the kit03 download reaches the cache, kit03 moves to the local list. kit04 is
            // not a base bundle, so it stays missing and is never requested.
            Assert.True(Headless.RunUntil(() => File.Exists(Path.Combine(Cache, "kit03")), 3));
            Assert.Equal(new[] { "kit01" }, manager.shippedBundles);
            Assert.Equal(new[] { "kit02", "kit03" }, manager.localBundles);
            Assert.Equal(new[] { "kit04" }, manager.missingBundles);
            Assert.Equal(new[] { "GET /GameContent/AssetBundles/kit03" }, server.Requests);

            manager.StartCoroutine(manager.LoadBundle("kit03"));
            manager.StartCoroutine(manager.LoadBundle("kit01"));
            Assert.True(Headless.RunUntil(() => manager.IsBundleLoaded("kit03") && manager.IsBundleLoaded("kit01"), 2));
            Assert.Contains("assets/kits/kit03/_kit.asset", manager.loadedBundles["kit03"].bundle.GetAllAssetNames());
            // Loading kit03 again reads the cached copy, so the server still has only the one
            // request.
            Assert.Single(server.Requests);
            Assert.Empty(Headless.Exceptions);
        }
    }

    [Fact]
    public void LoadedKitPicksElementsWithTheirMetadata()
    {
        Put(Shipped, "AssetBundles", Manifest("kit01"));
        // Meta(1) puts 1 wherever "#" stands and 2 wherever "##" stands; the metadata asserts
        // below trace those values.
        Put(Shipped, "kit01", KitBundle("kit01", Meta(1)));
        AssetBundleManager manager = StartManager(NoServer);
        Assert.True(Headless.RunUntil(() => manager.bundleListInit, 2));

        Kit kit = LoadKit(manager, "kit01", "kit01");

        Assert.Equal("kit01", kit.RoadCenter.name);
        // Width 2 comes from the 2x2 placeholder texture that KitBundle encodes.
        Assert.Equal(2, kit.RoadCenter.width);
        KitElementAsset rock = kit.SpecificSmallObstacle(0, 1);
        Assert.Equal(("rock", "bush", "tower", "whale"), (rock.name, kit.SpecificSmallObstacle(1, 1).name, kit.RandomSmallObstacle(5).name, kit.SpecificGiantElement(7).name));
        Assert.Contains(kit.RandomSmallObstacle(), kit.ObstaclesFrontSmall);
        Assert.Equal((new Vector3(0, 0.5f, 0), Vector3.one, 1.5f), (rock.Offset, rock.Scale, rock.speedFactor));
        Assert.True(rock.baseVisual.loop);
        Assert.NotNull(rock.baseVisual.sprites[0]);

        // Elem1 in Meta(1) has Offset [0,0.1,0], Scale [1,1,1], Speed 2 and Flippable false. It
        // gives no SpeedFactor, so that reads as 1.
        MetadataElement meta = kit.kitMetadata.GetMetadata(KitObjectType.Obstacle, 1);
        Assert.Equal((new Vector3(0, 0.1f, 0), Vector3.one, 2f, 1f, false), (meta.Offset, meta.Scale, meta.Speed, meta.SpeedFactor, meta.Flippable));
        // Obstacle 0 has no entry, so every field takes its default: zero offset, unit scale,
        // speed 0, flippable true.
        MetadataElement none = kit.kitMetadata.GetMetadata(KitObjectType.Obstacle, 0);
        Assert.Equal((Vector3.zero, Vector3.one, 0f, true), (none.Offset, none.Scale, none.Speed, none.Flippable));
        // The obstacle count 1 comes from SmallCount. No element count is given, so Element
        // "Small" reads 8.
        Assert.Equal((1, 8), (kit.kitMetadata.GetCount(KitObjectType.Obstacle, "Small"), kit.kitMetadata.GetCount(KitObjectType.Element, "Small")));
        // The ten values are the steps between the eleven Left curve points: Meta(1) ends its
        // curve 0,1,2, giving eight zeros followed by 1-0 and 2-1.
        Assert.Equal(new float[] { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1 }, kit.kitMetadata.GetRoadCurve(true));
        Assert.Empty(Headless.Exceptions);
    }

    // Silent MPEG-1 layer III frames (32 kbit/s, 32 kHz, mono; 1152 samples each).
    static byte[] SilentMp3(int frames) => Enumerable.Range(0, frames).SelectMany(_ => new byte[] { 0xFF, 0xFB, 0x18, 0xC0 }.Concat(new byte[140])).ToArray();

    [Fact]
    public void BuiltInLevelComesFromItsBundle()
    {
        Put(Shipped, "AssetBundles", Manifest("level01"));
        // The seq file holds a speed event at time 0 and a star event at 1000. The seb file holds
        // a kit event that picks kit 2 and a tilt event.
        Put(Shipped, "level01", Zip(("Assets/Levels/01/level01.seq.txt", "Header:{\n\"Title\":\"City\"\n}\nEvent:{\nTime:0\nSpeed:20\n}\nEvent:{\nTime:1000\nStar:3\nScale:1\nId:0\n}\n"),
            ("Assets/Levels/01/level01.seb.txt", "Header:{\n}\nEvent:{\nTime:0\nKit:2\n}\nEvent:{\nTime:500\nTilt:-10\n}\n"),
            ("Assets/Levels/01/level01.mp3", SilentMp3(20))));
        AssetBundleManager manager = StartManager(NoServer);
        Assert.True(Headless.RunUntil(() => manager.bundleListInit, 2));

        LevelTrack track = new GameObject("SpawnSystem").AddComponent<LevelTrack>();
        track.StartCoroutine(track.InitFromAssetBundle("level01"));
        Assert.True(Headless.RunUntil(() => track.clip != null, 2));

        SequenceParser seq = new SequenceParser(), seb = new SequenceParser();
        Assert.True(seq.ReadSeqFromMemory(track.seqData));
        Assert.True(seb.ReadSebFromMemory(track.sebData));
        Assert.Equal("City", seq.GetHeaderOrValue("Title"));
        Assert.Equal(new[] { EventType.SPEED, EventType.STAR }, seq.getListOfEvents().Select(e => e.getType()));
        Assert.Equal((EventType.KIT, 2, EventType.TILT), (seb.getListOfEvents()[0].getType(), seb.getListOfEvents()[0].getKit(), seb.getListOfEvents()[1].getType()));
        Assert.Equal(("level01", 32000, 1), (track.clip.name, track.clip.frequency, track.clip.channels));
        // The upper bound is all 20 frames of 1152 samples, which is 23040. The lower bound allows
        // two frames fewer.
        Assert.InRange(track.clip.samples, 18 * 1152, 20 * 1152);
        // The data is out, so the bundle is unloaded.
        Assert.Empty(manager.loadedBundles);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void KitsSharingABundleKeepItAndItsDependencyLoadedUntilBothAreUnloaded()
    {
        // "kits:shared" makes kits depend on shared, so loading either kit also loads shared.
        Put(Shipped, "AssetBundles", Manifest("kits:shared", "shared"));
        // Kit b's asset is an empty object, so b.RoadCenter stays null while a gets a.png.
        Put(Shipped, "kits", Zip((KitPath("a"), "{\"roadCenter\":\"a.png\"}"), (KitPath("b"), "{}"), ("a.png", new Texture2D(2, 2).EncodeToPNG())));
        Put(Shipped, "shared", Zip(("x.txt", "x")));
        AssetBundleManager manager = StartManager(NoServer);
        Assert.True(Headless.RunUntil(() => manager.bundleListInit, 2));

        Kit a = LoadKit(manager, "kits", "a");
        Kit b = LoadKit(manager, "kits", "b");
        Assert.Equal("a", a.RoadCenter.name);
        Assert.Null(b.RoadCenter);
        // Each of the two kit loads adds one reference to the kit bundle and one to its
        // dependency.
        Assert.Equal((2, 2), (manager.loadedBundles["kits"].references, manager.loadedBundles["shared"].references));

        manager.StartCoroutine(manager.UnloadBundle("kits"));
        Headless.Run(0.1f);
        // One unload only drops kits to a single reference, so it stays loaded. The second unload
        // removes kits and shared together.
        Assert.True(manager.IsBundleLoaded("kits"));
        manager.StartCoroutine(manager.UnloadBundle("kits"));
        Headless.Run(0.1f);
        Assert.Empty(manager.loadedBundles);
        // Kit a still returns its texture after both bundles are gone.
        Assert.Equal("a", a.RoadCenter.name);
    }

    [Fact]
    public void BundleTheServerLacksStaysMissingWhileTheOthersDownload()
    {
        using (StandInServer server = new StandInServer(Path.Combine(DataFolder, "server")))
        {
            Put(Shipped, "AssetBundles", Manifest("kit03", "kit04"));
            Put(Path.Combine(server.Folder, "AssetBundles"), "kit03", KitBundle("kit03", null));
            // There are no base bundles, so nothing is downloaded until DownloadAllMissingBundles
            // asks for both kit03 and kit04.
            AssetBundleManager manager = StartManager(server.Url);
            Assert.True(Headless.RunUntil(() => manager.bundleListInit, 2));

            manager.DownloadAllMissingBundles();
            Headless.Run(0.5f);

            Assert.Equal(new[] { "kit04" }, manager.missingBundles);
            Assert.Equal(new[] { "kit03" }, manager.localBundles);
            Assert.False(File.Exists(Path.Combine(Cache, "kit04")));
            // kit04 gets a 404 from the server. The error is logged, no file is written and kit04
            // stays missing. Downloading alone loads nothing.
            Assert.Contains(Headless.Logs, l => l.Contains("kit04 error: 404"));
            Assert.Empty(manager.loadedBundles);
            Assert.Empty(Headless.Exceptions);
        }
    }

    [Fact]
    public void KitAskedBeforeTheListsAreReadyLoadsAndAFailedDownloadEndsTheLoad()
    {
        Put(Shipped, "AssetBundles", Manifest("kit01", "kit05"));
        Put(Shipped, "kit01", KitBundle("kit01", null));
        AssetBundleManager manager = StartManager(NoServer);
        // bundleListInit is still false straight after start, yet LoadKit below loads kit01
        // anyway.
        Assert.False(manager.bundleListInit);

        Assert.Equal("kit01", LoadKit(manager, "kit01", "kit01").RoadCenter.name);
        Kit missing = new Kit();
        // kit05 is in the manifest but neither shipped, cached nor reachable, so the load ends
        // with a log line, leaves asset null and throws nothing.
        manager.StartCoroutine(manager.LoadKit("kit05", KitPath("kit05"), missing));
        Assert.True(Headless.RunUntil(() => Headless.Logs.Any(l => l.Contains("Failed to load bundle kit05")), 2));
        Assert.Null(missing.asset);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void FreshInstallTakesTheManifestFromTheServerAndLoadsIndirectDependencies()
    {
        using (StandInServer server = new StandInServer(Path.Combine(DataFolder, "server")))
        {
            string folder = Path.Combine(server.Folder, "AssetBundles");
            // Only the server folder holds a manifest here. kit03 needs kit02, which needs kit01,
            // so loading kit03 pulls in kit01 even though kit01 is only an indirect dependency.
            Put(folder, "AssetBundles", Manifest("kit03:kit02", "kit02:kit01", "kit01"));
            Put(folder, "kit03", KitBundle("kit03", null));
            Put(folder, "kit02", Zip(("x.txt", "x")));
            Put(folder, "kit01", Zip(("y.txt", "y")));
            AssetBundleManager manager = StartManager(server.Url);

            Assert.Equal("kit03", LoadKit(manager, "kit03", "kit03").RoadCenter.name);
            Assert.Equal(new[] { "kit01", "kit02", "kit03" }, manager.loadedBundles.Keys.OrderBy(k => k));
            // Every bundle that loaded was downloaded first, so all three end up in the cache.
            Assert.Equal(new[] { "kit01", "kit02", "kit03" }, manager.localBundles.OrderBy(k => k));
            Assert.Empty(Headless.Exceptions);
        }
    }

    // The kit previewer's scene: road strips with scrolling materials, two background layers, side road shapes.
    static KitPreviewer BuildPreviewer(KitAsset a, KitAsset b)
    {
        KitPreviewer p = null;
        Headless.BuildScene(() =>
        {
            // Each slot gets its own Road material so every assertion reads exactly one slot's
            // state.
            Material Mat() => new Material(Shader.Find("Road"));
            Material[] Mats() => new[] { Mat(), Mat() };
            // Each background layer has two animators and two materials. During a switch, index 0
            // holds the outgoing kit and index 1 the incoming one.
            Animator[] Anims() => new[] { new GameObject("Layer").AddComponent<Animator>(), new GameObject("Layer").AddComponent<Animator>() };
            GameObject Strip(Material m)
            {
                GameObject go = new GameObject("Strip");
                go.AddComponent<MeshRenderer>().sharedMaterial = m;
                go.AddComponent<TextureScroll>();
                return go;
            }
            PlaneTransform Side(RoadPlane side)
            {
                GameObject go = new GameObject("Side");
                PlaneTransform t = go.AddComponent<PlaneTransform>();
                t.mesh = go.AddComponent<MeshFilter>();
                // The side mesh has eleven vertices along x, from -5 to 5, as many as there are
                // points in a metadata Curve.
                t.mesh.mesh = new Mesh { vertices = Enumerable.Range(-5, 11).Select(x => new Vector3(x, 0, 0)).ToArray() };
                t.roadPosition = side;
                return t;
            }
            p = new GameObject("KitPreviewer").AddComponent<KitPreviewer>();
            p.kitA = a;
            p.kitB = b;
            p.debugText = new GameObject("Debug").AddComponent<Text>();
            p.roadCenter = Mat(); p.roadLeft = Mat(); p.roadRight = Mat();
            p.borderLeft = Mat(); p.borderRight = Mat(); p.noBorderLeft = Mat(); p.noBorderRight = Mat();
            p.spriteMaterial = Mat(); p.particleMaterial = Mat(); p.zensavikMaterials = new[] { Mat() };
            p.backgroundMaterial = Mats(); p.bgCloseMaterial = Mats(); p.bgFarMaterial = Mats();
            p.backgroundAnim = Anims(); p.bgCloseAnim = Anims(); p.bgFarAnim = Anims();
            p.colorSwitch = new GameObject("ColorSwitch").AddComponent<ColorSwitch>();
            p.colorSwitch.animator = p.colorSwitch.gameObject.AddComponent<Animator>();
            p.emptyTexture = new Texture2D(1, 1) { name = "empty" };
            p.roadCenterObject = Strip(p.roadCenter); p.roadLeftObject = Strip(p.roadLeft); p.roadRightObject = Strip(p.roadRight);
            p.borderLeftObject = Strip(p.borderLeft); p.borderRightObject = Strip(p.borderRight);
            p.noBorderLeftObject = Strip(p.noBorderLeft); p.noBorderRightObject = Strip(p.noBorderRight);
            p.transformLeft = Side(RoadPlane.Left);
            p.transformRight = Side(RoadPlane.Right);
        });
        return p;
    }

    /// <summary>
    /// The bundle is loaded straight from memory, without the manager, so the previewer gets a
    /// KitAsset directly.
    /// </summary>
    static KitAsset KitAsset(string kit, string meta, float transition = 1) =>
        AssetBundle.LoadFromMemory(KitBundle(kit, meta, transition)).LoadAsset<KitAsset>(KitPath(kit));

    [Fact]
    public void PreviewerCrossFadesBetweenKitsFollowingTheirMetadata()
    {
        KitPreviewer p = BuildPreviewer(KitAsset("kitA", Meta(1)), KitAsset("kitB", Meta(2), 1));
        // After the first transition the scene shows kitA. The left road's x is the default -3.75
        // plus Meta(1)'s Left offset of 1, giving -2.75.
        Headless.Run(1.1f);
        Assert.Equal(("kitA", "kitA", 0f), (p.roadCenter.GetTexture("_MainTex").name, p.backgroundMaterial[0].GetTexture("_MainTex").name, p.roadCenter.GetFloat("_CrossFade")));
        Near((new Vector3(-2.75f, 0, 67), p.roadLeftObject.transform.localPosition));
        Assert.Equal("Bg1", p.backgroundAnim[0].currentState);

        // F1 starts a switch to kitB lasting one second. Half a second in, the road fade is about
        // halfway, and the outgoing and incoming background fades add up to 1.
        Headless.PressKey(KeyCode.F1);
        Headless.Run(0.5f);
        float fade = p.roadCenter.GetFloat("_CrossFade");
        Assert.InRange(fade, 0.3f, 0.7f);
        Assert.Equal(fade, p.backgroundMaterial[0].GetFloat("_CrossFade"), 3);
        Assert.Equal(1 - fade, p.backgroundMaterial[1].GetFloat("_CrossFade"), 3);
        Assert.Equal(("kitB", "kitB", "kitA"), (p.roadCenter.GetTexture("_SecondTex").name, p.backgroundMaterial[1].GetTexture("_MainTex").name, p.backgroundMaterial[0].GetTexture("_MainTex").name));
        Assert.InRange(float.Parse(p.debugText.text), 0.4f, 0.5f);

        // By 1.2 s the switch is over: kitB is now the main texture and the road fade is back to
        // 0. Meta(2) then sets the road shapes below.
        Headless.Run(0.7f);
        Assert.Equal(("kitB", 0f, 1f), (p.roadCenter.GetTexture("_MainTex").name, p.roadCenter.GetFloat("_CrossFade"), p.backgroundMaterial[0].GetFloat("_CrossFade")));
        Assert.Equal(("kitB", "Bg2", "Color_kitB"), (p.borderLeft.GetTexture("_MainTex").name, p.backgroundAnim[1].currentState, p.colorSwitch.animator.currentState));
        Transform left = p.roadLeftObject.transform, right = p.roadRightObject.transform;
        // With Meta(2), left x is -3.75+2 = -1.75 and its scale z is 4. Right keeps x 3.75 and its
        // Offset z of 2 moves it from 67 to 69. NoBorderRight rises from 0.01 to 2.01.
        Near((new Vector3(-1.75f, 0, 67), left.localPosition), (new Vector3(1, 1, 4), left.localScale), (new Vector3(3.75f, 0, 69), right.localPosition),
            (new Vector3(1, 2, 1), right.localScale), (new Vector3(2, 1, 1), p.borderLeftObject.transform.localScale),
            (new Vector3(-5, 2.01f, 0), p.noBorderRightObject.transform.localPosition));
        // The left Tilt of 2 becomes a z rotation of -2, while the right Tilt of 4 stays +4.
        Assert.Equal(-2f, Mathf.DeltaAngle(0, left.rotation.eulerAngles.z), 3);
        Assert.Equal(4f, Mathf.DeltaAngle(0, right.rotation.eulerAngles.z), 3);
        Assert.Equal((new Vector2(2, 1), 4f, 2f), (p.roadCenter.GetTextureScale("_MainTex"), p.roadCenterObject.GetComponent<TextureScroll>().speedFactor, p.roadLeftObject.GetComponent<TextureScroll>().speedFactor));
        // Curvature [0.002,0,0.04] sets CurvatureZ from its first value and CurvatureBorder from
        // its third.
        Assert.Equal((0.002f, 0.04f), (p.zensavikMaterials[0].GetFloat("_CurvatureZ"), p.zensavikMaterials[0].GetFloat("_CurvatureBorder")));
        Assert.Equal(new float[] { 0, 0, 0, 0, 0, 0, 0, 0, 2, 2 }, p.transformLeft.derivative);
        // The Right curve starts 4,2,0, so its steps start -2,-2 and then stay zero.
        Assert.Equal(new float[] { -2, -2, 0, 0, 0, 0, 0, 0, 0, 0 }, p.transformRight.derivative);

        // F2 takes the kits' assets again: the next switch enters the new kit A.
        p.kitA = KitAsset("kitC", Meta(3), 0.5f);
        Headless.PressKey(KeyCode.F2);
        // One frame lets F2 re-read the kit assets before F1 switches. kitC's 0.5 s transition
        // ends well within 0.7 s, and its left x is -3.75+3 = -0.75.
        Headless.Frame();
        Headless.PressKey(KeyCode.F1);
        Headless.Run(0.7f);
        Assert.Equal(("kitC", "Bg3"), (p.roadCenter.GetTexture("_MainTex").name, p.backgroundAnim[0].currentState));
        Near((new Vector3(-0.75f, 0, 67), p.roadLeftObject.transform.localPosition));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void KitWithoutMetadataTakesTheDefaultRoad()
    {
        KitPreviewer p = BuildPreviewer(KitAsset("kitA", Meta(1)), KitAsset("kitB", null));
        Headless.Run(1.1f);
        // Calling ChangeKit directly starts the same switch that F1 does.
        p.ChangeKit();
        Headless.Run(1.2f);

        Assert.Null(new Kit(p.kitB).kitMetadata.node);
        // A Kit built from name strings also has no metadata node here.
        Assert.Null(new Kit("kitB", "1", "01").kitMetadata.node);
        // Without metadata the road keeps its defaults: left x -3.75, scale (1.68,0.75,15), center
        // tiling (1,7.5), CurvatureZ 0.0015 and a flat derivative.
        Near((new Vector3(-3.75f, 0, 67), p.roadLeftObject.transform.localPosition), (new Vector3(1.68f, 0.75f, 15), p.roadLeftObject.transform.localScale));
        Assert.Equal((new Vector2(1, 7.5f), 0.0015f), (p.roadCenter.GetTextureScale("_MainTex"), p.roadCenter.GetFloat("_CurvatureZ")));
        Assert.Equal(new float[10], p.transformLeft.derivative);
        Assert.Equal(("Scrolling_fond_2048x2048", "Empty"), (p.backgroundAnim[1].currentState, p.bgFarAnim[1].currentState));
        Assert.Empty(Headless.Exceptions);
    }
}
