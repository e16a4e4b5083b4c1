using System.Globalization;

namespace Backtalk
{
	public static class Settings
	{
		public const string SSENSITIVITY = "SSensitivity";

		/// <summary>
		/// The stored sound sensitivity; 0 while it was never set.
		/// </summary>
		public static float GetSSensitivity()
		{
			float sensitivity;
			float.TryParse(Backtalkator.GetSetting(SSENSITIVITY), NumberStyles.Float, CultureInfo.InvariantCulture, out sensitivity);
			return sensitivity;
		}
	}
}
