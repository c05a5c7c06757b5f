/*
 * A plist dictionary node maps keys to child elements, kept sorted by the default string comparer.
 * Set helpers and Create helpers overwrite any existing entry under the key; Create returns the
 * new empty container for filling.
 */
using System.Collections.Generic;

namespace UnityEditor.iOS.Xcode
{
	public class PlistElementDict : PlistElement
	{
		private SortedDictionary<string, PlistElement> m_PrivateValue = new SortedDictionary<string, PlistElement>();

		public IDictionary<string, PlistElement> values
		{
			get
			{
				// This is the dictionary itself, so edits through values change this element.
				return this.m_PrivateValue;
			}
		}

		public new PlistElement this[string key]
		{
			get
			{
				if (this.values.ContainsKey(key))
				{
					return this.values[key];
				}
				// A missing key reads as null rather than throwing; a null key throws
				// ArgumentNullException.
				return null;
			}
			set
			{
				this.values[key] = value;
			}
		}

		public void SetInteger(string key, int val)
		{
			this.values[key] = new PlistElementInteger(val);
		}

		public void SetString(string key, string val)
		{
			this.values[key] = new PlistElementString(val);
		}

		public void SetBoolean(string key, bool val)
		{
			this.values[key] = new PlistElementBoolean(val);
		}

		public PlistElementArray CreateArray(string key)
		{
			PlistElementArray plistElementArray = new PlistElementArray();
			// Replaces whatever was stored under the key before.
			this.values[key] = plistElementArray;
			return plistElementArray;
		}

		public PlistElementDict CreateDict(string key)
		{
			PlistElementDict plistElementDict = new PlistElementDict();
			this.values[key] = plistElementDict;
			return plistElementDict;
		}
	}
}
