/*
 * Reads a stored flag by key by forwarding to the defaults' BoolForKey.
 */
using Foundation;

namespace Backtalk
{
	public static class UserDefaultsExtension
	{
		public static bool GetBoolForKey(this NSUserDefaults defaults, string key)
		{
			return defaults.BoolForKey(key);
		}
	}
}
