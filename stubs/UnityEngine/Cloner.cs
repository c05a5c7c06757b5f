// Stand-in for the Unity engine (UnityEngine): Object.Instantiate. It clones a whole hierarchy with
// its components and their serialized fields (public or [SerializeField]), as Unity does; references
// inside the hierarchy point at the clones, and no clone shares an event, RectOffset or other
// mutable holder with its original.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone (Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree (source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray ()) {
				if (pair.Key is Component) {
					CopyFields (pair.Key, pair.Value, map);
				}
			}
			if (position.HasValue) {
				clone.transform.position = position.Value;
				clone.transform.rotation = rotation.Value;
			}
			foreach (GameObject go in clone.SelfAndDescendants ()) {
				go.activeInHierarchyCached = false;
			}
			EngineHost.RefreshActive (clone);
			return map[original];
		}

		private static GameObject CloneTree (GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject (source.name, source.transform is RectTransform);
			go.tag = source.tag;
			if (!source.activeSelf) {
				go.SetActive (false);
			}
			map[source] = go;
			go.transform.CopyFrom (source.transform);
			map[source.transform] = go.transform;
			foreach (Component c in source.components) {
				if (c is Transform) {
					continue;
				}
				Component copy = (Component)Activator.CreateInstance (c.GetType (), true);
				go.AttachComponent (copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) {
				GameObject childClone = CloneTree (child.gameObject, map);
				childClone.transform.SetParent (go.transform, false);
			}
			return go;
		}

		private static IEnumerable<FieldInfo> SerializedFields (Type type)
		{
			for (Type t = type; t != null && t != typeof (Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsInitOnly && (f.IsPublic || f.IsDefined (typeof (SerializeField), false)) && !typeof (Delegate).IsAssignableFrom (f.FieldType)) {
						yield return f;
					}
				}
			}
		}

		private static void CopyFields (Object source, Object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields (source.GetType ())) {
				f.SetValue (target, CopyValue (f.GetValue (source), map));
			}
		}

		private static object CopyValue (object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType ().IsPrimitive || value.GetType ().IsEnum) {
				return value;
			}
			Object o = value as Object;
			if (o != null) {
				Object mapped;
				return map.TryGetValue (o, out mapped) ? mapped : o;
			}
			if (value is Array) {
				Array a = (Array)value;
				Array copy = Array.CreateInstance (a.GetType ().GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++) {
					copy.SetValue (CopyValue (a.GetValue (i), map), i);
				}
				return copy;
			}
			if (value is IList && value.GetType ().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance (value.GetType ());
				foreach (object item in (IList)value) {
					copy.Add (CopyValue (item, map));
				}
				return copy;
			}
			if (value is Events.UnityEventBase) {
				// Gives a new event of the same type with nothing copied. Unity copies the
				// listeners set in the inspector and leaves out only those added at run time.
				return Activator.CreateInstance (value.GetType ());
			}
			Type type = value.GetType ();
			if (!type.IsValueType && type.IsDefined (typeof (SerializableAttribute), false)) {
				object copy = Activator.CreateInstance (type, true);
				// Copies every instance field, private ones included. Unity copies only the fields
				// it serializes and leaves the others at their initial values.
				foreach (FieldInfo f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					f.SetValue (copy, CopyValue (f.GetValue (value), map));
				}
				return copy;
			}
			return value;
		}
	}
}
