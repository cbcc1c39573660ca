// Stand-in for Prime31's plug-in base (AbstractManager): only the members the game calls.
// A manager lives on a persistent object named after its type; the native side reaches it by
// sending a message by name, which arrives on the main thread at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Prime31
{
    public abstract class AbstractManager : MonoBehaviour
    {
        static readonly Queue<(Type type, string method, object arg)> s_pending = new Queue<(Type, string, object)>();
        static bool s_hooked;

        // Finds or creates the object named after the manager type and gives it the component.
        public static MonoBehaviour initialize(Type type)
        {
            // A manager's static constructor calls initialize too: run it first, so one component is made.
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            GameObject go = GameObject.Find(type.Name);
            if (go == null)
            {
                go = new GameObject(type.Name);
                DontDestroyOnLoad(go);
            }
            var mb = go.GetComponent(type) as MonoBehaviour;
            if (mb == null) mb = (MonoBehaviour)go.AddComponent(type);
            return mb;
        }

        // What a native plug-in does: a message to the manager's object, delivered next frame.
        internal static void sendFromNative(Type managerType, string method, object arg)
        {
            lock (s_pending) s_pending.Enqueue((managerType, method, arg));
            if (s_hooked) return;
            s_hooked = true;
            EngineLoop.BeforeFrame += Deliver;
        }

        static void Deliver()
        {
            while (true)
            {
                (Type type, string method, object arg) m;
                lock (s_pending) { if (s_pending.Count == 0) return; m = s_pending.Dequeue(); }
                initialize(m.type).gameObject.SendMessage(m.method, m.arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
