/*
 * An immutable record of one queued API call: the endpoint, the envelope format revision and the
 * envelope serialized to JSON.
 */
namespace Xamarin.InsightsCore
{
	internal class ApiBlob
	{
		public readonly int ApiRevision;
		public readonly string DataString;
		public readonly string Endpoint;

		public ApiBlob(string endpoint, int apiRevision, string dataString)
		{
			Endpoint = endpoint;
			ApiRevision = apiRevision;
			DataString = dataString;
		}
	}
}
