// Stand-in for the analytics collector server that the analytics library posts to.
// Usage: dotnet run --project stubs/collector -- PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

static class Program
{
	static readonly object printLock = new object();
	static readonly HashSet<string> deviceKeys = new HashSet<string>();

	static void Print(string text)
	{
		lock (printLock)
		{
			Console.WriteLine(text);
		}
	}

	static int Main(string[] args)
	{
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: collector PORT");
			return 2;
		}
		Console.Out.Flush();
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		string prefix = "http://127.0.0.1:" + port + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Print("collector listening on " + prefix);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try
			{
				Handle(context);
			}
			catch (Exception e)
			{
				Print("error: " + e.Message);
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
		if (request.HttpMethod != "POST")
		{
			response.StatusCode = 405;
			Print(request.HttpMethod + " " + request.Url.AbsolutePath + " -> 405");
			return;
		}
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
			Print("ping api=" + api + " -> " + answer.TrimEnd('\n').Replace("\n", ", "));
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			response.StatusCode = 200;
			response.ContentType = "text/plain";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			return;
		}
		bool gzip = (body.Length >= 2 && body[0] == 0x1f && body[1] == 0x8b)
			|| string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase);
		if (gzip)
		{
			body = ReadAll(new GZipStream(new MemoryStream(body), CompressionMode.Decompress));
		}
		if (endpoint == "device")
		{
			deviceKeys.Add(api);
		}
		Print("post " + endpoint + " api=" + api + (gzip ? " (gzip)" : "") + "\n" + Encoding.UTF8.GetString(body));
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
