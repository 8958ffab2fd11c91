// Stand-in for Unity's coroutine scheduler: yield null, WaitForSeconds, WaitForEndOfFrame, nested routines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Coroutines
    {
        class Running
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public Coroutine handle;
            public int frame;
            public float time;
            public bool endOfFrame;
            public Running waitingFor;
            public bool done;
        }

        static readonly List<Running> running = new List<Running>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                EngineHost.Error("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Running r = new Running { owner = owner, routine = routine, handle = new Coroutine { routine = routine } };
            running.Add(r);
            Advance(r);
            return r.handle;
        }

        static void Advance(Running r)
        {
            bool more;
            try
            {
                more = r.routine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || r.done)
            {
                r.done = true;
                running.Remove(r);
                return;
            }
            object current = r.routine.Current;
            r.frame = Time.frameCount + 1;
            r.time = 0f;
            r.endOfFrame = false;
            r.waitingFor = null;
            if (current is WaitForSeconds w)
            {
                r.time = Time.time + w.seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                r.endOfFrame = true;
                r.frame = Time.frameCount;
            }
            else if (current is Coroutine c)
            {
                r.waitingFor = running.FirstOrDefault(x => x.handle == c);
            }
            else if (current is IEnumerator nested)
            {
                Coroutine inner = Start(r.owner, nested);
                r.waitingFor = running.FirstOrDefault(x => x.handle == inner);
            }
        }

        internal static void ResumeDue(bool endOfFrame)
        {
            foreach (Running r in running.ToList())
            {
                if (r.done || r.endOfFrame != endOfFrame || r.frame > Time.frameCount)
                {
                    continue;
                }
                if (r.time > Time.time + 0.0001f || (r.waitingFor != null && !r.waitingFor.done))
                {
                    continue;
                }
                if (!r.owner)
                {
                    r.done = true;
                    running.Remove(r);
                    continue;
                }
                Advance(r);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Running r in running.Where(r => ReferenceEquals(r.owner, owner) && r.routine == routine).ToList())
            {
                r.done = true;
                running.Remove(r);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (ReferenceEquals(owner, null))
            {
                return;
            }
            foreach (Running r in running.Where(r => ReferenceEquals(r.owner, owner)).ToList())
            {
                r.done = true;
                running.Remove(r);
            }
        }

        internal static void Clear()
        {
            running.Clear();
        }
    }
}
