/*
 * Loops the shop music from Start and turns its current spectrum into a bass level; the singleton
 * is found lazily on first use.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    [SerializeField] private AudioSource m_ShopMusic;
    [SerializeField] private int m_BassBins = 4;
    [SerializeField] private float m_BassScale = 0.5f;

    private float[] m_Spectrum = new float[256];

    protected static MusicManager s_Instance;
    public static MusicManager Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = FindObjectOfType<MusicManager>();
            return s_Instance;
        }
    }

    private void Start()
    {
        m_ShopMusic.loop = true;
        m_ShopMusic.Play();
    }

    public float GetShopBass()
    {
        // The lowest bins of the shop music's spectrum, summed.
        m_ShopMusic.GetSpectrumData(m_Spectrum, 0, FFTWindow.Blackman);

        float bass = 0f;
        for (int i = 0; i < m_BassBins; i++)
        {
            bass += m_Spectrum[i];
        }
        // With 4 bins and scale 0.5, bins reading 0.2, 0.6, 0.8 and 0.4 sum to 2.0 and give 1.0.
        return bass * m_BassScale;
    }
}
