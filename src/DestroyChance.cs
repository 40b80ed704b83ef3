/*
 * On start, destroys its object with probability m_DestroyChance and clears its Y rotation,
 * keeping X and Z.
 */
using UnityEngine;

public class DestroyChance : MonoBehaviour
{
    [SerializeField] [Range(0f, 1f)] float m_DestroyChance;

    private void Start()
    {
        if(Random.value < m_DestroyChance)
        {
            Destroy(gameObject);
        }
        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, 0, transform.eulerAngles.z);
    }
}
