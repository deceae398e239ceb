/*
 * Parses a name into T with Enum.Parse, which throws when unknown.
 */
namespace Assets.Scripts.Util
{
	public static class EnumUtil<T>
	{
		public static T Parse(string value)
		{
			return (T)System.Enum.Parse(typeof(T), value);
		}
	}
}
