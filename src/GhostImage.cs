/*
 * A fading copy of a sprite: Init copies a renderer's sprite, flip and pose at full alpha, and
 * Update lowers alpha from there.
 */
using UnityEngine;

public class GhostImage : MonoBehaviour
{
    [SerializeField] private float m_FadeTime = 0.3f;

    private SpriteRenderer m_Renderer;

    private void Awake()
    {
        m_Renderer = GetComponent<SpriteRenderer>();
    }

    public void Init(SpriteRenderer renderer)
    {
        m_Renderer.sprite = renderer.sprite;
        m_Renderer.flipX = renderer.flipX;
        transform.position = renderer.transform.position;
        transform.rotation = renderer.transform.rotation;

        Color color = m_Renderer.color;
        color.a = 1f;
        m_Renderer.color = color;
    }

    private void Update()
    {
        // Fades out and stays in the pool, to be shown again by the next Init.
        Color color = m_Renderer.color;
        // At 0.3 s and 1/60 s steps, alpha drops about 0.056 a step, reaching 0 after 18 steps and
        // staying there.
        color.a = Mathf.Max(0f, color.a - Time.deltaTime / m_FadeTime);
        m_Renderer.color = color;
    }
}
