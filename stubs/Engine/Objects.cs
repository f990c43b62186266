// Stand-in for the engine's object model (UnityEngine): objects that compare equal to null once
// destroyed, game objects with components, the transform hierarchy and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum Space { World, Self }

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class SerializeField : Attribute { }

	public class Object
	{
		internal bool bDestroyed;
		string sName = string.Empty;
		public HideFlags hideFlags;

		public virtual string name { get => sName; set => sName = value; }

		public static implicit operator bool(Object o) => !IsNull(o);
		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.bDestroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool bANull = IsNull(a), bBNull = IsNull(b);
			if (bANull || bBNull) return bANull && bBNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Gives the bare name here, while Unity's ToString also adds the type in brackets after
		/// it.
		/// </summary>
		public override string ToString() => name;

		public static void Destroy(Object o) { if (o) Engine.Destroy(o); }
		public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Instantiate(original, position, rotation);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> oComponents = new List<Component>();
		internal bool bActive = true;
		internal bool bAsset;
		public string tag = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool bRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			AddInternal(bRect ? new RectTransform() : new Transform());
			Engine.Register(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		internal GameObject(string name, bool bUnregistered) { this.name = name; }

		internal Component AddInternal(Component c)
		{
			c.oGameObject = this;
			oComponents.Add(c);
			return c;
		}

		public Transform transform => (Transform)oComponents[0];
		public GameObject gameObject => this;
		public bool activeSelf => bActive;
		public bool activeInHierarchy => bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			// Deactivating only clears the flag in this stub, with no OnDisable calls on the
			// object's behaviours as Unity makes.
			if (bActive == value) return;
			bActive = value;
			if (value) Engine.AwakeTree(this);
		}

		public bool CompareTag(string t) => tag == t;

		public Component AddComponent(Type t)
		{
			Component c = AddInternal((Component)Activator.CreateInstance(t, true));
			Engine.AwakeComponent(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in oComponents) if (!c.bDestroyed && c is T t) return t;
			return null;
		}
		public T GetComponentInChildren<T>() where T : class
		{
			if (!activeInHierarchy) return null;
			T o = GetComponent<T>();
			if (o != null) return o;
			foreach (Transform child in transform)
			{
				o = child.gameObject.GetComponentInChildren<T>();
				if (o != null) return o;
			}
			return null;
		}
		public T[] GetComponents<T>() where T : class
		{
			List<T> l = new List<T>();
			foreach (Component c in oComponents) if (!c.bDestroyed && c is T t) l.Add(t);
			return l.ToArray();
		}

		public static GameObject Find(string name) => Engine.Find(name);
	}

	public class Component : Object
	{
		internal GameObject oGameObject;
		internal bool bAwoken, bStarted;

		public GameObject gameObject => oGameObject;
		public Transform transform => oGameObject.transform;
		public override string name { get => oGameObject.name; set => oGameObject.name = value; }
		public T GetComponent<T>() where T : class => oGameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : class => oGameObject.GetComponentInChildren<T>();

		// Fixes up engine state after Instantiate has copied the fields.
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so setting it calls no OnEnable or OnDisable, unlike Unity,
		/// where enabled is a property that does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public static void print(object message) => Debug.Log(message);
	}

	public class Coroutine { }

	public class Transform : Component, IEnumerable
	{
		internal Transform tParent;
		internal readonly List<Transform> oChildren = new List<Transform>();
		internal Vector3 vLocalPosition;
		internal Quaternion qLocalRotation = Quaternion.identity;
		internal Vector3 vLocalScale = Vector3.one;

		public Transform parent { get => tParent; set => SetParent(value, true); }

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 vPos = position;
			Quaternion qRot = rotation;
			if (tParent != null) tParent.oChildren.Remove(this);
			tParent = p;
			if (p != null) p.oChildren.Add(this);
			// Only world position and rotation are kept here; Unity also adjusts the local scale
			// so that the world scale stays the same.
			if (worldPositionStays)
			{
				position = vPos;
				rotation = qRot;
			}
			if (p != null && p.gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(vLocalPosition, qLocalRotation, vLocalScale);
				return tParent == null ? m : tParent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 localPosition { get => vLocalPosition; set { vLocalPosition = value; Moved(); } }
		public Quaternion localRotation { get => qLocalRotation; set { qLocalRotation = value.Normalised(); Moved(); } }
		public Vector3 localScale { get => vLocalScale; set => vLocalScale = value; }

		public Vector3 position
		{
			get => tParent == null ? vLocalPosition : tParent.localToWorldMatrix.MultiplyPoint3x4(vLocalPosition);
			set => localPosition = tParent == null ? value : tParent.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation
		{
			get => tParent == null ? qLocalRotation : tParent.rotation * qLocalRotation;
			set => localRotation = tParent == null ? value : Quaternion.Inverse(tParent.rotation) * value.Normalised();
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		// A moved rigidbody wakes up.
		void Moved()
		{
			Rigidbody oBody = gameObject.GetComponent<Rigidbody>();
			if (oBody != null) oBody.bSleeping = false;
		}

		public Vector3 TransformDirection(Vector3 v) => rotation * v;

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = qLocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		public int childCount => oChildren.Count;
		public Transform GetChild(int index) => oChildren[index];
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string sPart in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.oChildren) if (c.name == sPart) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);

		public IEnumerator GetEnumerator() => new List<Transform>(oChildren).GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		/// <summary>
		/// Stands for localPosition in this stub, whereas Unity measures it from the anchors to the
		/// pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		/// <summary>
		/// Always sizeDelta centred on the origin here, as if the pivot were in the middle; Unity's
		/// rect follows the pivot and the anchors.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
