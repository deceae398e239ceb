using UnityEngine;

namespace Assets.Scripts.Util
{
	public static class ExtensionMethods
	{
		public static void ResetForwardTweener(this GameObject go, bool isChild = true)
		{
			UIHelper.ResetForwardTweener(go, isChild);
		}

		public static void ResetReverseTweener(this GameObject go, bool isChild = true)
		{
			UIHelper.ResetReverseTweener(go, isChild);
		}

		// The first descendant (depth first) with the given name, or null.
		public static Transform GetChildFromName(this Transform t, string name)
		{
			foreach (Transform child in t)
			{
				if (child.name == name)
					return child;

				Transform found = child.GetChildFromName(name);
				if (null != found)
					return found;
			}

			return null;
		}

		// Greys out a locked icon, or gives it back its own colours.
		public static void GrayScale(this UISprite sprite, bool gray)
		{
			sprite.color = gray ? new Color(0.35f, 0.35f, 0.35f, 1f) : Color.white;
		}
	}
}
