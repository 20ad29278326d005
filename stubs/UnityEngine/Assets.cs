// Stand-in for the Unity engine: the asset types the scripts hold (Sprite, TextAsset, AudioClip).
using System.Text;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture != null ? texture.name : "" };
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public class AudioClip : Object
    {
        // The sound files are missing; the host sets the length it wants (one second by default).
        public float length { get; set; } = 1f;
    }
}

namespace UnityEngine
{
    // Held by two scripts for the inspector; never evaluated.
    [System.Serializable]
    public class AnimationCurve
    {
    }
}
