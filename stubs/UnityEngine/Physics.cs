// Stand-in for the Unity engine's physics: bodies without gravity and sphere colliders. Engine
// moves the bodies and sends the contacts.
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void MovePosition(Vector3 position) => this.position = position;

        // A body of unit mass.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Collision
    {
        internal Collision(GameObject gameObject) => this.gameObject = gameObject;

        public GameObject gameObject { get; }
    }
}
