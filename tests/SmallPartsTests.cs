/*
 * Exercises small viewer components in a freshly built viewer scene: finding and caching shared
 * objects, loading default resources, opening submenus, removing mobile-only controls and scaling
 * the GUI. Each test builds its scene with Scenes.BuildViewer, most then run one Player.Frame so
 * components start, and PlayerTest's Dispose quits the player afterwards. Tests that change global
 * settings restore them in finally blocks.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one player per process, as in Unity: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SmallPartsTests : PlayerTest
{
    [Fact]
    public void InterSceneAndDataCoreAreFoundOnceAndCached()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        InterScene first = InterScene.Get();
        Assert.Same(first, InterScene.Get());
        Assert.Equal("InterScene", first.gameObject.name);

        Assert.Same(v.Core, DataCore.GetCore());
        // After a rename the same object still comes back, so the core is served from a cache
        // rather than found again by name.
        v.Core.name = "Renamed";
        Assert.Same(v.Core, DataCore.GetCore());

        // Without a data core or a cached one, the main camera stands in; with neither, null.
        Object.DestroyImmediate(v.Core);
        Assert.Same(v.Camera.gameObject, DataCore.GetCore());
        Object.DestroyImmediate(v.Camera.gameObject);
        Assert.Null(DataCore.GetCore());
    }

    [Fact]
    public void DefaultResourcesLoadFromTheirFolder()
    {
        Scenes.BuildViewer();
        Material m = new Material(Scenes.StandardShader);
        Resources.Register("Ixvolix/Default/Materials/Highlight", m);
        // The default folder prefix is joined to the relative path; the prefab loader finds
        // nothing here because the registered asset is a material.
        Assert.Same(m, DataCore.LoadDefaultMaterial("Materials/Highlight"));
        Assert.Null(DataCore.LoadDefaultPrefab("Materials/Highlight"));
    }

    [Fact]
    public void OpenMenuPutsAFreshCopyAtTheParentsOrigin()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        OpenSubMenu opener = Object.FindObjectOfType<OpenSubMenu>();
        // The prefab's scale of 3 is not carried over: the copy checked below has a local scale of
        // one.
        opener.SubMenuPrefab.transform.localScale = new Vector3(3, 3, 3);
        Player.Execute("press More Info");
        Player.Execute("press More Info");
        Assert.Equal(3, opener.InfoParent.transform.childCount);
        // The third child, at index 2, is the last one under the parent.
        Transform menu = opener.InfoParent.transform.GetChild(2);
        Assert.NotSame(opener.SubMenuPrefab, menu.gameObject);
        Assert.True(menu.gameObject.activeSelf);
        Assert.Equal(opener.InfoParent.transform.position, menu.position);
        Assert.Equal(Vector3.one, menu.localScale);
    }

    [Fact]
    public void OnlyOnMobileRemovesItsTreeAtStart()
    {
        Scenes.BuildViewer();
        GameObject mobile = GameObject.Find("MobileControls");
        GameObject stick = mobile.transform.GetChild(0).gameObject;
        Player.Frame();
        // Compared with == rather than Assert.Null, since Unity objects equal null once destroyed
        // while the reference itself remains.
        Assert.True(mobile == null);
        Assert.True(stick == null);

        // On a mobile device it stays.
        Player.Quit();
        Application.isMobilePlatform = true;
        try
        {
            Scenes.BuildViewer();
            Player.Frame();
            Assert.NotNull(GameObject.Find("MobileControls"));
        }
        finally
        {
            Application.isMobilePlatform = false;
        }
    }

    [Fact]
    public void UIScalingScalesAboutAPointByDpiAndZoom()
    {
        Scenes.BuildViewer();
        PlayerPrefs.SetFloat("ZoomLevel", 1.5f);
        // Reruns UIScaling's static initializer so its static state is rebuilt after the ZoomLevel
        // change.
        typeof(UIScaling).TypeInitializer.Invoke(null, null);
        Screen.dpi = 192;
        try
        {
            ScaleDetails sd = UIScaling.Scale(100, 50);
            // With zoom 1.5 and dpi 192, which is twice 96, scaling is 1.5 × 2 = 3, and the width
            // becomes 1280 / 3.
            Assert.Equal(3f, sd.Scaling);
            Assert.Equal(1280f / 3f, sd.ScreenWidth, 3);
            // The point the GUI is scaled about stays where it is; others move away from it.
            Assert.Equal(new Vector3(100, 50, 0), GUI.matrix.MultiplyPoint(new Vector3(100, 50, 0)));
            // A point 10 to the right of the centre lands 10 × 3 = 30 to the right: 100 + 30 =
            // 130.
            Assert.Equal(new Vector3(130, 50, 0), GUI.matrix.MultiplyPoint(new Vector3(110, 50, 0)));
            Assert.Equal(1.8f, UIScaling.ScaleDetail().Scaling, 4);
            Assert.Equal(0.5f, UIScaling.SliderBarPercentage(sd, 10, 120, 210), 4);
            Screen.dpi = 0;
            // With dpi 0, only the zoom of 1.5 is left.
            Assert.Equal(1.5f, UIScaling.Scale(0, 0).Scaling);
        }
        finally
        {
            Screen.dpi = 96;
            PlayerPrefs.DeleteKey("ZoomLevel");
            typeof(UIScaling).TypeInitializer.Invoke(null, null);
        }
    }
}
