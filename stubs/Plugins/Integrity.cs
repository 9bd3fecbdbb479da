// Stand-in for the maker's integrity check plugin (Integrity, also as zenmetor.Integrity): this is no
// phone, so it is never jailbroken.
public static class Integrity
{
	public static bool IsJailbroken()
	{
		return false;
	}
}

namespace zenmetor
{
	public static class Integrity
	{
		public static bool IsJailbroken()
		{
			return global::Integrity.IsJailbroken();
		}
	}
}
