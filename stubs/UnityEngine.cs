// Stand-in for Unity's UnityEngine: only the members used here.
namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
    }

    public class Component : Object
    {
        public GameObject gameObject = new GameObject();
    }

    public class MonoBehaviour : Component
    {
    }
}
