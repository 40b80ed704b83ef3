/*
 * A short-lived explosion that deletes itself after half a second; meanwhile, each
 * Destructible-tagged trigger with an IDestructible gets a brief pause, camera shake and a hit.
 */
using UnityEngine;

public class PlayerExplosion : MonoBehaviour
{
    void Start()
    {
        // Invoke finds DestroyIt by its string name, so renaming that method silently stops the
        // self-destruction.
        Invoke("DestroyIt", 0.5f);
    }

    void Update()
    {

    }

    void DestroyIt()
    {
        Destroy(gameObject);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Destructible"))
        {

            IDestructible destructible = other.GetComponent<IDestructible>();
            if (destructible != null)
            {
                GameController.Instance.QuickPause();
                CameraController.Instance.CameraShake(0.1f, 0.2f);
                destructible.Hit();
            }
        }
    }
}
