using UnityEngine;

public class SceneManager : MonoBehaviour
{
    public static SceneManager instance;

    public enum SceneName
    {
        Title,
        Game,
        Finish,
        Rate,
        Shop,
    }

    /// <summary>One screen per SceneName, in its order.</summary>
    public SceneCtrl[] scenes;

    void Awake()
    {
        instance = this;
    }

    /// <summary>Shows that screen alone: the others close first, so that it may open one over itself.</summary>
    public void ChangeTo(SceneName name)
    {
        for (int i = 0; i < scenes.Length; i++)
            if (i != (int)name)
                scenes[i].gameObject.SetActive(false);
        OpenScene(name);
    }

    /// <summary>Shows it over the others.</summary>
    public void OpenScene(SceneName name)
    {
        scenes[(int)name].gameObject.SetActive(true);
    }

    public void CloseScene(SceneName name)
    {
        scenes[(int)name].gameObject.SetActive(false);
    }
}
