// Stand-in for the Unity engine's scripting API (UnityEngine.Component, Behaviour, MonoBehaviour): lifecycle messages, coroutines, Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go == null ? null : m_go.transform; } }
        public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
        public override string name
        {
            get { return m_go == null ? base.name : m_go.name; }
            set { if (m_go == null) base.name = value; else m_go.name = value; }
        }
        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_go.GetComponent(type); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return m_go.CompareTag(t); }
        public void SendMessage(string methodName, object value = null) { m_go.SendMessage(methodName, value); }

        internal void DestroyNow()
        {
            if (m_destroyed) return;
            var mb = this as MonoBehaviour;
            if (mb != null)
            {
                Host.Forget(mb);
                // OnDestroy is sent only while the object is live and active here; Unity sends it
                // to any behaviour that was awoken, even after its object was deactivated.
                if (m_go != null && m_go.LiveActive) { mb.Disable(); if (mb.m_awoken) Messages.Send(mb, "OnDestroy"); }
            }
            if (m_go != null) m_go.m_comps.Remove(this);
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                var mb = this as MonoBehaviour;
                if (mb == null || m_go == null || !m_go.LiveActive) return;
                if (value) mb.Wake(); else mb.Disable();
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_go != null && m_go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_live; // m_live: OnEnable sent and no OnDisable since

        // Awake once, then OnEnable when enabled (the object is active in the scene).
        internal void Wake()
        {
            if (!m_awoken) { m_awoken = true; Messages.Send(this, "Awake"); }
            if (m_enabled && !m_live && !m_destroyed && m_go != null && m_go.activeInHierarchy) { m_live = true; Messages.Send(this, "OnEnable"); }
        }
        internal void Disable()
        {
            if (!m_live) return;
            m_live = false;
            Messages.Send(this, "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_go != null && !m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Host.Start(this, routine);
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName);
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { Host.Stop(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { Host.Stop(this, null, routine); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { Host.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
