/*
 * Shows the ore's sprite by enum index, tweens the object up by m_RiseHeight over m_Duration, and
 * destroys it when that time ends.
 */
using DG.Tweening;
using UnityEngine;

public class OreLootVfx : MonoBehaviour
{
    [SerializeField] private Sprite[] m_Sprites;
    [SerializeField] private float m_Duration = 1f;
    [SerializeField] private float m_RiseHeight = 1f;

    public void Init(OreType type)
    {
        GetComponent<SpriteRenderer>().sprite = m_Sprites[(int)type];

        transform.DOMoveY(transform.position.y + m_RiseHeight, m_Duration);
        Destroy(gameObject, m_Duration);
    }
}
