// Stand-in for the render pipeline's post-processing volumes (UnityEngine.Rendering and
// UnityEngine.Rendering.Universal): weights and values are kept, nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
        public VolumeProfile profile;
    }

    public class VolumeComponent { }

    public class VolumeProfile
    {
        private readonly List<VolumeComponent> m_Components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            T component = new T();
            m_Components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = m_Components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class ClampedFloatParameter
    {
        private readonly float m_Min, m_Max;

        public ClampedFloatParameter(float value, float min, float max)
        {
            m_Min = min;
            m_Max = max;
            Override(value);
        }

        /// <summary>
        /// value can change only through Override here; in Unity it has a public setter, and
        /// Override also marks the parameter as overridden.
        /// </summary>
        public float value { get; private set; }

        public void Override(float x) => value = System.Math.Clamp(x, m_Min, m_Max);
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
