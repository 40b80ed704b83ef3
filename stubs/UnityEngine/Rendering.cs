// Stand-in for the Unity engine's rendering parts: nothing is drawn, values are only kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color yellow => new Color(1f, 0.92f, 0.016f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => m_Floats[name] = value;

        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float value) ? value : 0f;
    }

    public class SpriteRenderer : Component
    {
        private Material m_Material;

        public Sprite sprite;
        public bool flipX;
        public Color color = new Color(1f, 1f, 1f, 1f);

        // Each renderer has a material of its own.
        public Material material => m_Material ??= new Material();
    }

    public class Animator : Component
    {
        /// <summary>
        /// This does nothing, whereas Unity's sets the named trigger parameter on the animator.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) { }

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
