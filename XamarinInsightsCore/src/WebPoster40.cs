/*
 * Posts API blobs and strings with HttpWebRequest's asynchronous begin and end calls, and pings a
 * host synchronously. WebPostBlob counts each post as in flight from its start until its response
 * is read or it fails, so WaitForPosts can hold back process exit until that count reaches zero.
 * Failures at every stage are caught and dropped. Nothing is retried here, and the caller deletes
 * the journal once its blobs have been handed over.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using System.IO;

using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;

using Xamarin.InsightsCore;
using Log = System.Diagnostics.Debug;

namespace Xamarin.InsightsCore
{
	internal partial class WebPoster40 : IWebPoster
	{
		/// <summary>
		/// Changed only through Interlocked, so callbacks on other threads keep the count exact.
		/// </summary>
		static int postsInFlight;

		/// <summary>
		/// Waits until the blobs posted so far are answered, for at most the given time.
		/// </summary>
		internal static bool WaitForPosts(int milliseconds)
		{
			// Returns false if the count is still above zero when the time runs out.
			return SpinWait.SpinUntil(() => Volatile.Read(ref postsInFlight) == 0, milliseconds);
		}

		public void WebPostBlob(string host, string apiKey, ApiBlob blob)
		{
			try
			{
				// Incremented before anything can throw; each path below then decrements it once.
				Interlocked.Increment(ref postsInFlight);
				var endpointUri = new Uri(new Uri(host), blob.Endpoint);
				HttpWebRequest request;

				// Blobs whose endpoint ends in "ts" are posted without the api key in the query.
				if (blob.Endpoint.EndsWith("ts"))
				{
					request = (HttpWebRequest)WebRequest.Create(endpointUri);
				}
				else
				{
					request = (HttpWebRequest)WebRequest.Create(endpointUri.ToString() + "?api=" + apiKey);
				}

				request.ContentType = "application/json";
				request.Method = "POST";
				// -1 means no timeout. HttpWebRequest applies Timeout only to its synchronous
				// calls.
				request.Timeout = -1;

				request.BeginGetRequestStream(result =>
				{
					try
					{
						// finish getting request stream
						var reqstream = request.EndGetRequestStream(result);

						// Disposing the writer closes the request stream, which has to happen
						// before BeginGetResponse.
						using (var swriter = new StreamWriter(reqstream))
						{
							// StreamWriter's default UTF-8 without a byte order mark, and no
							// compression, unlike WebPostString's default.
							swriter.Write(blob.DataString);
							swriter.Flush();
							swriter.Close();
						}

						request.BeginGetResponse(innerResult =>
						{
							try
							{
								// The body is read to the end and discarded. On failure, a
								// WebException's error response is closed too.
								ReadAndClose(request.EndGetResponse(innerResult));
							} catch (Exception error)
							{
								(error as WebException)?.Response?.Close();
							}
							finally
							{
								Interlocked.Decrement(ref postsInFlight);
							}

						}, null);
					}
					catch (Exception)
					{
						// No answer will come, so this post is no longer in flight.
						Interlocked.Decrement(ref postsInFlight);
					}

				}, null);
			}
			catch(Exception e)
			{
				Interlocked.Decrement(ref postsInFlight);
			}
		}

		/// <summary>
		/// Not counted in postsInFlight, so WaitForPosts does not wait for these posts.
		/// </summary>
		public void WebPostString(string endpoint, string json, WebPosterCompression compressionType = WebPosterCompression.GZip)
		{
			try
			{
				var uri = new Uri(endpoint);
				var request = WebRequest.Create(uri);
				request.ContentType = "application/json";
				request.Method = "POST";
				request.Timeout = -1;

				request.BeginGetRequestStream(result =>
				{
					try
					{
						var requestStream = request.EndGetRequestStream(result);

						WriteStringToStream(requestStream, json, compressionType);

						request.BeginGetResponse(innerResult =>
						{
							try
							{
								ReadAndClose(request.EndGetResponse(innerResult));
							} catch (Exception error) {
								(error as WebException)?.Response?.Close();
							}
						}, null);
					} catch (Exception error) {
					}

				}, null);

			}
			catch(Exception e)
			{
			}
		}

		/// <summary>
		/// Posts nothing to the ping address (the caller adds the api key) and reads the reply's
		/// "Name: Value" lines; empty when the host does not answer.
		/// </summary>
		public IDictionary<string, string> TestPing(string host)
		{
			var reply = new Dictionary<string, string>();
			try
			{
				var request = WebRequest.Create(host);
				request.Method = "POST";
				// A zero length sends an empty POST without opening a request stream.
				request.ContentLength = 0;

				using (var response = request.GetResponse())
				using (var reader = new StreamReader(response.GetResponseStream()))
				{
					// A line "Status: ok" gives the key Status and the value ok. Lines with no
					// colon, or starting with one, are skipped, and a repeated name keeps its last
					// value.
					for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
					{
						var colon = line.IndexOf(':');
						if (colon > 0)
							reply[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
				}
			}
			catch (Exception)
			{
			}

			return reply;
		}

		static void ReadAndClose(WebResponse response)
		{
			using (var reader = new StreamReader(response.GetResponseStream()))
				reader.ReadToEnd();
			response.Close();
		}

		static void WriteStringToStream(Stream stream, string content, WebPosterCompression compressionType)
		{
			var encoding = new UTF8Encoding(false);
			var bytes = encoding.GetBytes(content);

			if (compressionType == WebPosterCompression.None)
			{
				stream.Write(bytes, 0, bytes.Length);
			}
			else
			{
				// Disposed before the request stream so that the gzip footer reaches it;
				// CompressionHandler leaves the request stream open.
				using (var compressionStream = Device.PlatformServices.GetCompressedStream(stream, CompressionMode.Compress))
				{
					compressionStream.Write(bytes, 0, bytes.Length);
				}
			}

			// Closes the request stream in both branches, which is needed before the response can
			// be requested.
			stream.Dispose();
		}
	}
}
