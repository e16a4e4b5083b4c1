/*
 * Envelope that carries a DeviceInfoData payload alongside the base revision and identity.
 */
namespace Xamarin.InsightsCore.Json
{
	internal class DeviceInfo: Envelope
	{
		public DeviceInfoData DeviceInfoData;

		public DeviceInfo(int apiRevision, string linkedIdentity)
			: base(apiRevision, linkedIdentity)
		{
		}
	}
}
