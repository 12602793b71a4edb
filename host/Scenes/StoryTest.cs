// "StoryTest": the story mode test scene (no code loads it; `load StoryTest` from the start, before a
// login makes PlayMng, as a story stage brings its own). The theme and scene inputs, the start button
// (enabled once its Start has downloaded "Datas"; it loads "StoryMode") and, on a root of its own, the
// loading gauge that goes along to "StoryMode" (its object is kept), starts the stage once loaded and
// then removes itself.
using UnityEngine;

public static class StoryTestScene
{
    public const string NAME = "StoryTest";

    public static void Build()
    {
        GameObject ui = Make.Root("StoryTest");
        GameObject loading = Make.Root("LoadingUI");
        loading.AddComponent<StoryTest_LoadingUI>().slider = Make.Child<UISlider>(loading, "Slider");
        StoryTest_StartButton start = Make.Child<StoryTest_StartButton>(ui, "StartButton");
        start.gameObject.AddComponent<UIButton>().isEnabled = false;
        start.themeInput = Make.Child<UIInput>(ui, "InputTheme");
        start.sceneInput = Make.Child<UIInput>(ui, "InputScene");
        Make.Activate(ui, loading);
    }
}
