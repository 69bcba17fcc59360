/*
 * Tests for the model preview scene, run through the player: loading models through its file
 * browser, textures and shader switching, the paint picker and background cycling, animation
 * scrubbing, screenshots, ModelConfig, and the FBX and OBJ readers. The constructor makes the test
 * output folder the current directory, where the browser opens; Pick steps into its data folder
 * unless InTemp has made a temporary copy folder current instead. Dispose restores the saved
 * directory, quits the player and only then deletes any temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PreviewTests : PlayerTest, IDisposable
{
    /// <summary>
    /// Test output folder; the sample models and textures sit in its data subfolder.
    /// </summary>
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string Data = Path.Combine(Bin, "data");
    /// <summary>
    /// Field initialisers run before the constructor body, so this holds the directory from before
    /// it is switched to Bin.
    /// </summary>
    readonly string saved = Directory.GetCurrentDirectory();
    /// <summary>
    /// Stays null unless InTemp runs; Pick and Dispose both branch on it.
    /// </summary>
    string temp;

    /// <summary>The file browser starts in the current directory: the test output folder.</summary>
    public PreviewTests()
    {
        Directory.SetCurrentDirectory(Bin);
    }

    /// <summary>
    /// PreviewTests lists IDisposable again, so the interface maps to this new method rather than
    /// the base one, and this is the Dispose the test runner calls.
    /// </summary>
    public new void Dispose()
    {
        // The directory is restored before the temporary folder is deleted, so the folder being
        // removed is no longer the current one.
        Directory.SetCurrentDirectory(saved);
        // The player quits before deletion, so no scene is left running while its files are
        // removed.
        base.Dispose();
        if (temp != null)
        {
            Directory.Delete(temp, true);
        }
    }

    /// <summary>A folder of copies of these data files, made the current directory.</summary>
    void InTemp(params string[] files)
    {
        // The "N" format gives a GUID with no hyphens, so each test gets its own folder name.
        temp = Path.Combine(Path.GetTempPath(), "preview-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(temp);
        foreach (string f in files)
        {
            // File.Copy throws if the target exists, so a file named twice fails here.
            File.Copy(Path.Combine(Data, f), Path.Combine(temp, f));
        }
        Directory.SetCurrentDirectory(temp);
    }

    /// <summary>Picks a file in the browser that is showing, from the data folder unless in a temp one.</summary>
    void Pick(string file)
    {
        // The browser opens in Bin, so it must first enter "data"; a temporary folder already
        // holds the copies at its top.
        if (temp == null)
        {
            Player.Execute("gui data");
        }
        Player.Execute("gui " + file);
    }

    /// <summary>Starts the preview scene, whose browser opens at start, and loads a model with it.</summary>
    static ModelPreviewTD Open(PreviewTests t, string file)
    {
        ModelPreviewTD p = Scenes.BuildPreview();
        // One frame lets the scene start, which opens the browser that Pick then uses.
        Player.Frame();
        t.Pick(file);
        return p;
    }

    static GameObject Model(ModelPreviewTD p)
    {
        // Exactly one child is required, so any load that added a model instead of replacing the
        // last one fails here.
        Assert.Equal(1, p.transform.childCount);
        return p.transform.GetChild(0).gameObject;
    }

    static float Largest(Bounds b)
    {
        // The longest side is what the loader fits to ten units.
        return Mathf.Max(b.size.x, Mathf.Max(b.size.y, b.size.z));
    }

    [Fact]
    public void ModelsLoadThroughTheBrowserFittedToTenUnits()
    {
        ModelPreviewTD p = Scenes.BuildPreview();
        Player.Frame();
        Player.Execute("gui data");
        Player.Frame();
        // While picking a model the listing holds the parent entry and model files but not the PNG
        // texture.
        Assert.Contains("..", GUI.Shown);
        Assert.Contains("wedge.obj", GUI.Shown);
        Assert.Contains("plate64.fbx", GUI.Shown);
        Assert.DoesNotContain("tex.png", GUI.Shown);
        Player.Execute("gui wedge.obj");

        // Wedge 4 x 2 x 1: scale 2.5, centred on the origin.
        GameObject g = Model(p);
        Assert.Equal(10f, Largest(scriptperspective.GetAssetBounds(g)), 4);
        Assert.Equal(Vector3.zero, scriptperspective.GetAssetBounds(g).center);

        // Only the animated model shows the slider; each load replaces the last model.
        foreach (string f in new[] { "arm.fbx", "plate64.fbx" })
        {
            Player.Execute("press Load Model");
            Pick(f);
            Assert.Equal(10f, Largest(scriptperspective.GetAssetBounds(Model(p))), 4);
            Assert.Equal(f == "arm.fbx", p.AnimSlider.gameObject.activeSelf);
        }

        g = Model(p);
        Player.Execute("press Load Model");
        // Cancelling closes the browser and leaves the same model object in place.
        Player.Execute("gui Cancel");
        Player.Frame();
        Assert.Empty(GUI.Shown);
        Assert.Same(g, Model(p));
    }

    [Fact]
    public void TexturesLoadAndTheNormalMapSwitchesShader()
    {
        InTemp("wedge.obj", "tex.png");
        // A texture picked while no model is loaded closes the browser too.
        ModelPreviewTD p = Scenes.BuildPreview();
        Player.Frame();
        Player.Execute("gui Cancel");
        // With no model loaded, the texture pick must still close the browser.
        Player.Execute("press Diffuse");
        Pick("tex.png");
        Player.Frame();
        Assert.Empty(GUI.Shown);
        Player.Execute("press Load Model");
        Pick("wedge.obj");
        MeshRenderer r = Model(p).GetComponent<MeshRenderer>();
        Player.Execute("press Diffuse");
        Pick("tex.png");
        Player.Execute("press Surface");
        Pick("tex.png");
        // The same 4 x 2 image fills the diffuse and surface slots, and the plain asset shader
        // stays until a normal map is set.
        Assert.Equal(4, r.material.GetTexture("_MainTex").width);
        Assert.Equal(2, r.material.GetTexture("_Surfacing").height);
        Assert.Same(p.AssetMaterial.shader, r.material.shader);

        Player.Execute("press Normal Map");
        Pick("tex.png");
        Assert.NotNull(r.material.GetTexture("_Normals"));
        Assert.Same(p.AssetMaterialBump.shader, r.material.shader);

        // The file changes on disk (an 8 x 4 image) and Reload Textures reads it again.
        Screen.width = 8;
        Screen.height = 4;
        ScreenCapture.CaptureScreenshot(Path.Combine(temp, "tex.png"), 1);
        Screen.width = 1280;
        Screen.height = 720;
        Player.Execute("press Reload Textures");
        Assert.Equal(8, r.material.GetTexture("_MainTex").width);
        Assert.Equal(4, r.material.GetTexture("_Normals").height);
    }

    [Fact]
    public void PickerPaintsAndCCyclesTheBackground()
    {
        // Every drawn part of a two-part model: the plate and the arm.
        ModelPreviewTD p = Open(this, "arm.fbx");
        // Renderers whose mesh has no triangles are dropped, leaving the two drawn parts.
        Renderer[] parts = Array.FindAll(Model(p).GetComponentsInChildren<Renderer>(), r => r.GetComponent<MeshFilter>().sharedMesh.triangles.Length > 0);
        Assert.Equal(2, parts.Length);
        Assert.All(parts, r => Assert.Equal(new Color(0, 1, 0, 1), r.material.GetColor("_Paint")));
        Player.Execute("press Change Colour");
        // Change Colour resets the paint to white; Red 0.5 and Blue 0 then give (0.5, 1, 0, 1),
        // green left at 1.
        Assert.All(parts, r => Assert.Equal(Color.white, r.material.GetColor("_Paint")));
        Player.Execute("press Red 0.5");
        Player.Execute("press Blue 0");
        Assert.All(parts, r => Assert.Equal(new Color(0.5f, 1, 0, 1), r.material.GetColor("_Paint")));

        // The first press gives black, the second white.
        Player.Execute("key C");
        Assert.Equal(new Color(0, 0, 0), Camera.main.backgroundColor);
        Player.Execute("key C");
        Assert.Equal(new Color(1, 1, 1), Camera.main.backgroundColor);
    }

    [Fact]
    public void SliderScrubsTheFrozenAnimation()
    {
        ModelPreviewTD p = Open(this, "arm.fbx");
        Laminator lam = Model(p).GetComponentInChildren<Laminator>();
        Assert.Equal("Arm", lam.name);
        // A speed of zero means the animation does not play: the slider at 50 puts x at 2.5, and
        // it is still 2.5 after half a second.
        Assert.Equal(0f, lam.Speed);
        Player.Execute("press AnimationSlider 50");
        Assert.Equal(2.5f, lam.transform.localPosition.x, 4);
        Player.Wait(0.5f);
        Assert.Equal(2.5f, lam.transform.localPosition.x, 4);
        Player.Execute("press AnimationSlider 100");
        Assert.Equal(new Vector3(4.5f, 0, 1), lam.transform.localPosition);
    }

    [Fact]
    public void ScreenshotGoesBesideTheModelWithTheUIHidden()
    {
        InTemp("wedge.obj");
        // With no model loaded nothing is captured and the interface stays.
        ModelPreviewTD p = Scenes.BuildPreview();
        Player.Frame();
        Player.Execute("gui Cancel");
        // P with no model loaded captures nothing, so the interface stays visible.
        Player.Execute("key P");
        Player.Frame();
        Assert.True(p.UserInterface.activeSelf);

        Player.Execute("press Load Model");
        Pick("wedge.obj");
        Player.Execute("key P");
        // The interface and colour picker are hidden while the shot is taken and come back on the
        // following frame.
        Assert.False(p.UserInterface.activeSelf);
        Assert.False(p.CP.gameObject.activeSelf);
        Texture2D shot = new Texture2D(2, 2);
        Assert.True(shot.LoadImage(File.ReadAllBytes(Path.Combine(temp, "wedge.png"))));
        // The saved image is twice the screen width, so the capture is taken at double size.
        Assert.Equal(Screen.width * 2, shot.width);
        Player.Frame();
        Assert.True(p.UserInterface.activeSelf);
        Assert.True(p.CP.gameObject.activeSelf);
    }

    [Fact]
    public void ModelConfigLoadsItsModelAtStart()
    {
        Scenes.BuildPreview();
        // Added before the first frame so it loads its model at start together with the scene's
        // own config.
        ModelConfig fbx = new GameObject("FbxConfig").AddComponent<ModelConfig>();
        fbx.ModelName = Path.Combine(Data, "arm.fbx");
        fbx.AssetMaterial = new Material(Scenes.StandardShader);
        Player.Frame();

        // The example's cube, 2 x 1 x 1, is scaled by 5 and centred on the origin.
        ModelConfig config = GameObject.Find("ModelConfig").GetComponent<ModelConfig>();
        Renderer r = config.transform.GetChild(0).GetComponent<Renderer>();
        Assert.Equal(new Vector3(10, 5, 5), r.bounds.size);
        Assert.Equal(Vector3.zero, r.bounds.center);
        Assert.Equal("ConfigMaterial (Instance)", r.material.name);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), r.material.GetColor("_Paint"));
        Player.Execute("press Config Colour");
        // Config Colour sets every channel of the paint to 255.
        Assert.Equal(new Color(255, 255, 255, 255), r.material.GetColor("_Paint"));

        // An FBX gets a collider on each of its renderers: the root, the plate and the arm.
        GameObject g = fbx.transform.GetChild(0).gameObject;
        Assert.Equal(10f, Largest(g.GetComponent<Renderer>().bounds), 4);
        // Three mesh colliders, one for each renderer.
        Assert.Equal(3, g.GetComponentsInChildren<MeshCollider>().Length);
        fbx.ChangeColor();
        Assert.All(g.GetComponentsInChildren<Renderer>(), part => Assert.Equal(new Color(255, 255, 255, 255), part.material.GetColor("_Paint")));
    }

    [Fact]
    public void ReadersCloseEachPolygonAndReadEveryRecordKind()
    {
        Scenes.BuildPreview();
        GameObject text = FBXCreator.CreateFromText(File.ReadAllText(Path.Combine(Data, "arm.fbx")), false);
        Transform plate = text.transform.Find("Plate");
        // -4 decodes as ~(-4) = 3 and ends the quad 0 1 2 3, fanned into 0 1 2 and 0 2 3; -5
        // decodes to 4 and ends the triangle 3 2 4.
        Mesh m = plate.GetComponent<MeshFilter>().sharedMesh;
        // PolygonVertexIndex 0,1,2,-4,3,2,-5: a quad and a triangle, each closed by ~index.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 3, 2, 4 }, m.triangles);
        Assert.Equal(new Vector3(1, 0, 3), m.vertices[4]);
        Assert.NotNull(plate.Find("Arm").GetComponent<Laminator>());
        // arm.fbx is the text form, so it is not reported as binary.
        Assert.False(FBXImporter.IsBinary(Path.Combine(Data, "arm.fbx")));

        // 64-bit records with deflated Vertices, and 32-bit records with raw arrays; no animation.
        foreach (string f in new[] { "plate64.fbx", "plate32.fbx" })
        {
            string path = Path.Combine(Data, f);
            Assert.True(FBXImporter.IsBinary(path));
            GameObject bin = FBXCreator.CreateFromBinaryFile(path, true);
            Transform p = bin.transform.Find("Plate");
            // Both binary encodings must give the same vertices and triangles as the text file.
            Assert.Equal(m.vertices, p.GetComponent<MeshFilter>().sharedMesh.vertices);
            Assert.Equal(m.triangles, p.GetComponent<MeshCollider>().sharedMesh.triangles);
            Assert.Equal(new Vector3(-1, 0, -1.5f), p.localPosition);
            Assert.Empty(bin.GetComponentsInChildren<Laminator>());
        }

        // OBJ corners v, v/vt, v//vn, v/vt/vn and negative: the last quad is 2 3 6 5.
        Mesh wedge = OBJCreator.CreateFromText(File.ReadAllText(Path.Combine(Data, "wedge.obj")), "Wedge", false).GetComponent<MeshFilter>().sharedMesh;
        // 24 indices make 8 triangles.
        Assert.Equal(24, wedge.triangles.Length);
        // The one-based quad 2 3 6 5 is 1 2 5 4 zero-based, fanned into 1 2 5 and 1 5 4 as the
        // last two triangles.
        Assert.Equal(new[] { 1, 2, 5, 1, 5, 4 }, wedge.triangles.Skip(18).ToArray());
    }
}
