// Stand-in for the Unity engine: only the types the plug-in and the game stand-in use.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
    }

    public enum KeyCode
    {
        None, Tab, CapsLock, LeftShift, LeftControl, LeftAlt, Space, Q, E, R, V
    }

    public static class Time
    {
        // Seconds the current frame takes; the host's frame loop sets it.
        public static float deltaTime;
    }
}
