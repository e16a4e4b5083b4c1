using Xamarin.InsightsCore;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Helpers for retrieving crash information without having to send the exception up to the web server
	/// </summary>
	internal partial class DefaultExceptionProcessor : IExceptionProcessor
	{
		public DefaultExceptionProcessor()
		{
		}
	}
}
