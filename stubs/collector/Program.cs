// Stand-in for the analytics collector server that the analytics library posts to.
// Usage: dotnet run --project stubs/collector -- PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

static class Program
{
	static readonly HashSet<string> deviceKeys = new HashSet<string>();

	static int Main(string[] args)
	{
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: collector PORT");
			return 2;
		}
		string prefix = "http://127.0.0.1:" + port + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("collector listening on " + prefix);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try
			{
				Handle(context);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			finally
			{
				context.Response.Close();
			}
		}
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		string path = request.Url.AbsolutePath.TrimEnd('/');
		string endpoint = path.Substring(path.LastIndexOf('/') + 1);
		string api = request.QueryString["api"] ?? "";
		byte[] body = ReadAll(request.InputStream);
		if (endpoint == "ping")
		{
			string answer = "X-Pong: ok\n";
			if (!deviceKeys.Contains(api))
			{
				answer += "X-Request-DeviceInfo: yes\n";
			}
			Console.WriteLine("ping api=" + api + " -> " + answer.TrimEnd('\n').Replace("\n", ", "));
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			response.StatusCode = 200;
			response.ContentType = "text/plain";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			return;
		}
		if (endpoint == "device")
		{
			deviceKeys.Add(api);
		}
		Console.WriteLine("post " + endpoint + " api=" + api + "\n" + Encoding.UTF8.GetString(body));
		response.StatusCode = 200;
	}

	static byte[] ReadAll(Stream stream)
	{
		using (MemoryStream memory = new MemoryStream())
		{
			stream.CopyTo(memory);
			return memory.ToArray();
		}
	}
}
