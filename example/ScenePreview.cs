/*
 * Builds the model preview scene from scratch. It resets the player, creates the shaders, an event
 * system, a light and a tagged camera, then a ModelPreviewTD with two materials. The previewer
 * gets a colour picker of three sliders, an animation slider and a row of buttons bound to its
 * methods. A ModelConfig is pointed at cube.obj in the program's base directory and gets its own
 * button in the same row. Bar makes a slider with a given maximum and starting value.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The model preview tool (its colour picker, animation slider and buttons) and a ModelConfig
    /// that shows the cube shipped beside the program.
    /// </summary>
    public static ModelPreviewTD BuildPreview()
    {
        Player.Reset();
        Shaders();
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        new GameObject("Sun", typeof(Light));
        GameObject cam = Obj("Main Camera", null);
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -25);
        cam.AddComponent<Camera>();

        // Both shaders take _Paint, _MainTex and _Surfacing; the bump shader adds _Normals.
        Shader paint = new Shader("Preview/Paint", "_Paint", "_MainTex", "_Surfacing");
        Shader bump = new Shader("Preview/PaintBump", "_Paint", "_MainTex", "_Surfacing", "_Normals");
        GameObject canvas = UI("Canvas", null);
        GameObject previewer = Obj("ModelPreview", null);
        ModelPreviewTD preview = previewer.AddComponent<ModelPreviewTD>();
        preview.AssetMaterial = new Material(paint) { name = "AssetMaterial" };
        preview.AssetMaterialBump = new Material(bump) { name = "AssetMaterialBump" };

        GameObject picker = UI("ColorPicker", canvas.transform, 20, 500, 200, 120);
        preview.CP = picker.AddComponent<ColorPicker>();
        // Each colour channel has a maximum of 1 and starts at 1, so the picker starts at white.
        preview.CP.Red = Bar("Red", picker.transform, 1, 1);
        preview.CP.Green = Bar("Green", picker.transform, 1, 1);
        preview.CP.Blue = Bar("Blue", picker.transform, 1, 1);

        // This slider has a maximum of 100 and starts at 0. Its changes go to AnimationPosChanged,
        // and it starts hidden.
        preview.AnimSlider = Bar("AnimationSlider", canvas.transform, 100, 0);
        preview.AnimSlider.onValueChanged.AddListener(preview.AnimationPosChanged);
        preview.AnimSlider.gameObject.SetActive(false);

        preview.UserInterface = UI("UserInterface", canvas.transform, 20, 20, 1240, 40);
        Transform ui = preview.UserInterface.transform;
        // The buttons are 110 apart along the bar: x = 0 to 550 for the preview's buttons and 660
        // for the config's.
        Btn("LoadModelButton", ui, "Load Model", preview.LoadModel, 0);
        Btn("DiffuseButton", ui, "Diffuse", preview.LoadDiffuse, 110);
        Btn("SurfaceButton", ui, "Surface", preview.LoadSurface, 220);
        Btn("NormalMapButton", ui, "Normal Map", preview.LoadNormalMap, 330);
        Btn("ReloadButton", ui, "Reload Textures", preview.ReloadTextures, 440);
        Btn("PaintButton", ui, "Change Colour", preview.ChangeColor, 550);

        ModelConfig config = Obj("ModelConfig", null).AddComponent<ModelConfig>();
        // The path is resolved against the program's base directory, not the working directory.
        config.ModelName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cube.obj");
        // This is a separate material from the previewer's, though it uses the same shader.
        config.AssetMaterial = new Material(paint) { name = "ConfigMaterial" };
        Btn("ConfigColourButton", ui, "Config Colour", config.ChangeColor, 660);
        return preview;
    }

    static Slider Bar(string name, Transform parent, float max, float value)
    {
        Slider s = UI(name, parent).AddComponent<Slider>();
        s.maxValue = max;
        s.value = value;
        return s;
    }
}
