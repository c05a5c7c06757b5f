/*
 * Base of a plist value tree. The As helpers cast to the concrete subclass and throw
 * InvalidCastException on a mismatch. The string indexer forwards to the dictionary element.
 */
namespace UnityEditor.iOS.Xcode
{
	public class PlistElement
	{
		protected PlistElement()
		{
		}

		public string AsString()
		{
			return ((PlistElementString)this).value;
		}

		public int AsInteger()
		{
			return ((PlistElementInteger)this).value;
		}

		public bool AsBoolean()
		{
			return ((PlistElementBoolean)this).value;
		}

		public PlistElementArray AsArray()
		{
			return (PlistElementArray)this;
		}

		public PlistElementDict AsDict()
		{
			return (PlistElementDict)this;
		}

		public PlistElement this[string key]
		{
			get
			{
				// A base-typed reference still reaches PlistElementDict's own indexer, which
				// returns null for a missing key.
				return this.AsDict()[key];
			}
			set
			{
				this.AsDict()[key] = value;
			}
		}
	}
}
