// Stand-in for the Unity engine, not Unity's code: the scene, the frame loop that the start calls
// once a frame, and each player's input device.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal record Invocation(MonoBehaviour behaviour, string methodName, float time);

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<IEnumerator> coroutines = new List<IEnumerator>();
        internal static List<IEnumerator> newCoroutines = new List<IEnumerator>();
        internal static HashSet<GameObject> destroyed = new HashSet<GameObject>();
        private static HashSet<Image> pointed = new HashSet<Image>();

        // Empties the scene and the clock, for a new game in the same process.
        public static void Reset()
        {
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            newCoroutines.Clear();
            destroyed.Clear();
            pointed.Clear();
            Physics.touching.Clear();
            Input.devices.Clear();
            Time.time = 0f;
        }

        // Takes an object tree out of the running scene, as a prefab is; Instantiate still copies it.
        public static void KeepOutOfScene(GameObject prefab)
        {
            prefab.inScene = false;
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children)
            {
                KeepOutOfScene(child.gameObject);
            }
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            PointerEvents();
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Run(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy))
            {
                Run(behaviour, "Update");
            }
            foreach (Invocation due in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
            {
                invokes.Remove(due);
                if (due.behaviour.gameObject.inScene)
                {
                    due.behaviour.Call(due.methodName);
                }
            }
            // Every routine moves one step each frame whatever it yields, so a yielded
            // WaitForSeconds waits one frame here rather than its seconds as in Unity.
            coroutines.RemoveAll(c => !c.MoveNext());
            // Physics moves bodies and sends contact messages after Update and Invoke here, while
            // Unity runs its physics step in the fixed-update phase before Update.
            Physics.Step(deltaTime);
            foreach (GameObject gone in destroyed)
            {
                KeepOutOfScene(gone);
            }
            destroyed.Clear();
            coroutines.AddRange(newCoroutines);
            newCoroutines.Clear();
            foreach (InputDevice device in Input.devices)
            {
                device.up = false;
                device.keysDown.Clear();
            }
        }

        // A player's behaviours read that player's device; the others read the host's.
        private static void Run(MonoBehaviour behaviour, string methodName)
        {
            Input.current = behaviour.transform.root.gameObject.device ?? Input.host;
            behaviour.Call(methodName);
        }

        // The host's pointer, while held down as a touch, enters the screen rectangle of an Image.
        private static void PointerEvents()
        {
            InputDevice host = Input.host;
            foreach (Image image in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Image>()).Where(i => i != null).ToList())
            {
                bool over = host.held && image.rect.Contains(host.position);
                if (over && pointed.Add(image))
                {
                    foreach (IPointerEnterHandler handler in image.gameObject.components.OfType<IPointerEnterHandler>())
                    {
                        handler.OnPointerEnter(new PointerEventData { position = host.position });
                    }
                }
                else if (!over)
                {
                    pointed.Remove(image);
                }
            }
        }
    }

    // One player's pointer and keys, written by the start between frames.
    public class InputDevice
    {
        internal bool held;
        internal bool up;
        internal Vector3 position;
        internal HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public void Press(Vector3 at)
        {
            held = true;
            position = at;
        }

        public void Move(Vector3 to)
        {
            position = to;
        }

        public void Release()
        {
            held = false;
            up = true;
        }

        public void KeyDown(KeyCode key)
        {
            keysDown.Add(key);
        }
    }

    public static class Input
    {
        internal static List<InputDevice> devices = new List<InputDevice>();
        internal static InputDevice current;

        internal static InputDevice host { get { return devices.Count > 0 ? devices[0] : new InputDevice(); } }

        public static Vector3 mousePosition { get { return current.position; } }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is ever held here; Unity also reports the right and middle buttons as
            // 1 and 2.
            return button == 0 && current.held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && current.up;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return current.keysDown.Contains(key);
        }
    }
}
