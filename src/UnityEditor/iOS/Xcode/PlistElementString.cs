/*
 * Plist string leaf; AsString on the base reads its value.
 */
namespace UnityEditor.iOS.Xcode
{
	public class PlistElementString : PlistElement
	{
		public string value;

		public PlistElementString(string v)
		{
			this.value = v;
		}
	}
}
