/*
 * An exception that keeps the server's response text and also puts that text in its message.
 */
using System;

namespace Xamarin.InsightsCore
{
	internal class WebPostFailed : Exception
	{
		public readonly string Response;

		public WebPostFailed(string response)
			: base("Webpost failed, response: " + response)
		{
			Response = response;
		}
	}
}
