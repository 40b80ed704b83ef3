/*
 * Game-wide services behind a lazily found instance: a hit-stop that freezes scaled time for a
 * real-time moment, spawning of loot money, and a check of owned upgrades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    [SerializeField] private GameObject m_LootMoney;
    [SerializeField] private float m_QuickPauseDuration = 0.05f;
    [SerializeField] private List<UpdgradeType> m_Upgrades = new List<UpdgradeType>();

    protected static GameController s_Instance;
    public static GameController Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = FindObjectOfType<GameController>();
            return s_Instance;
        }
    }

    public void QuickPause()
    {
        StartCoroutine(QuickPauseCoroutine());
    }

    private IEnumerator QuickPauseCoroutine()
    {
        // Hit-stop: the game stands still for a moment of real time.
        Time.timeScale = 0f;
        // A scaled wait would never end at a time scale of 0, so the wait counts real time.
        yield return new WaitForSecondsRealtime(m_QuickPauseDuration);
        // Sets 1, not the prior scale; when two pauses overlap, the first to end restores 1.
        Time.timeScale = 1f;
    }

    public void AddLootMoney(Vector3 position)
    {
        Instantiate(m_LootMoney, position, Quaternion.identity);
    }

    public bool HasUpgrade(UpdgradeType type)
    {
        return m_Upgrades.Contains(type);
    }
}
