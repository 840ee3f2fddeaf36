// Stand-in for Unity's UI (UnityEngine.UI): Text and Image keep the values the scripts set; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1, 1);
    }
}

// Stand-in for UnityEngine.SceneManagement: only what LevelParameters' using needs to compile.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
