using System.Collections.Generic;

namespace UnityEditor.iOS.Xcode
{
	/// <summary>
	/// A plist array; its elements keep their order.
	/// </summary>
	public class PlistElementArray : PlistElement
	{
		public List<PlistElement> values = new List<PlistElement>();
	}
}
