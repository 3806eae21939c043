// Replacement for the Gamelogic library's base classes, which can't be had here: only the
// members that src/ calls, written from those callers.
using UnityEngine;

namespace Gamelogic
{
    public class GLMonoBehaviour : MonoBehaviour
    {
        public static T Instantiate<T>(T prefab, GameObject parent) where T : Component
        {
            var copy = Instantiate(prefab);
            copy.transform.parent = parent.transform;
            return copy;
        }
    }

    /// <summary>
    /// Instance is the scene's one live T.
    /// </summary>
    public class Singleton<T> : GLMonoBehaviour where T : MonoBehaviour
    {
        public static T Instance
        {
            get { return FindObjectOfType<T>(); }
        }
    }

    public static class TransformExtensions
    {
        public static void SetLocalRotationZ(this Transform transform, float angle)
        {
            transform.localEulerAngles.z = angle;
        }
    }
}
