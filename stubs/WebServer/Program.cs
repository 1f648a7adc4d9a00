// Stands in for the maker's web site: serves the update folder (applications.xml and the zips it
// names) and answers the registration web service (SOAP 1.1 IsAlive, WriteRegistrationInfo).
// Usage: WebServer <port> <update folder> <registrations file> <certificate.pfx>; listens on 127.0.0.1
// until killed. A connection that opens with a TLS handshake is answered over HTTPS with the certificate
// (made for localhost by .ci/run). Requests in proxy form (GET http://any.host/file, or CONNECT any.host:443
// and HTTPS inside the tunnel) are answered too, so the server can stand in for the web site behind a
// proxy (Mono never sends requests for localhost through a proxy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;

namespace WebServer
{
	internal static class Program
	{
		private static string folder;
		private static string registrations;
		private static readonly object fileLock = new object();
		private static X509Certificate2 certificate;

		private static int Main(string[] args)
		{
			if (args.Length != 4)
			{
				Console.Error.WriteLine("usage: WebServer <port> <update folder> <registrations file> <certificate.pfx>");
				return 2;
			}
			folder = Path.GetFullPath(args[1]).TrimEnd(Path.DirectorySeparatorChar);
			registrations = Path.GetFullPath(args[2]);
			certificate = new X509Certificate2(args[3], "");
			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("listening on 127.0.0.1:" + args[0] + " (http and https)");
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(Handle, client);
			}
		}

		private static void Handle(object state)
		{
			using (TcpClient client = (TcpClient)state)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					// A TLS record of type 22 (handshake) opens an HTTPS connection.
					byte[] first = new byte[1];
					client.Client.Receive(first, SocketFlags.Peek);
					Answer(first[0] == 22 ? Secure(stream) : stream);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
				}
			}
		}

		private static Stream Secure(Stream stream)
		{
			SslStream ssl = new SslStream(stream, true);
			ssl.AuthenticateAsServer(certificate);
			return ssl;
		}

		private static void Answer(Stream stream)
		{
			string[] request = ReadLine(stream).Split(' ');
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
			{
				int colon = line.IndexOf(':');
				headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
			}
			if (request[0] == "CONNECT")
			{
				Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
				Answer(Secure(stream));
				return;
			}
			string path = new Uri(new Uri("http://127.0.0.1/"), request[1]).AbsolutePath;
			if (request[0] == "POST")
			{
				string expect;
				if (headers.TryGetValue("Expect", out expect) && expect.ToLower() == "100-continue")
				{
					Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
				}
				byte[] body = new byte[int.Parse(headers["Content-Length"])];
				for (int n = 0, read; n < body.Length; n += read)
				{
					if ((read = stream.Read(body, n, body.Length - n)) == 0)
					{
						throw new EndOfStreamException();
					}
				}
				Soap(stream, body);
			}
			else
			{
				Serve(stream, path);
			}
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
			{
				if (b < 0)
				{
					throw new EndOfStreamException();
				}
				if (b != '\r')
				{
					line.Append((char)b);
				}
			}
			return line.ToString();
		}

		private static void Serve(Stream stream, string urlPath)
		{
			string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(urlPath).TrimStart('/')));
			if (!path.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(path))
			{
				Reply(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("not found"));
				return;
			}
			Reply(stream, "200 OK", path.EndsWith(".xml") ? "text/xml" : "application/octet-stream", File.ReadAllBytes(path));
		}

		private static void Soap(Stream stream, byte[] body)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(new MemoryStream(body));
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
			XmlElement call = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
			string status = "200 OK";
			string answer;
			if (call == null || (call.LocalName != "IsAlive" && call.LocalName != "WriteRegistrationInfo"))
			{
				status = "500 Internal Server Error";
				answer = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown call</faultstring></soap:Fault>";
			}
			else
			{
				if (call.LocalName == "WriteRegistrationInfo")
				{
					string[] names = { "lastName", "firstName", "email", "city", "country", "machineId" };
					string[] values = new string[names.Length];
					for (int i = 0; i < names.Length; i++)
					{
						XmlNode node = call[names[i], call.NamespaceURI];
						values[i] = node == null ? "" : node.InnerText.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
					}
					lock (fileLock)
					{
						File.AppendAllText(registrations, string.Join("\t", values) + "\n");
					}
				}
				answer = "<" + call.LocalName + "Response xmlns=\"" + call.NamespaceURI + "\"><" + call.LocalName
					+ "Result>true</" + call.LocalName + "Result></" + call.LocalName + "Response>";
			}
			Reply(stream, status, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + answer + "</soap:Body></soap:Envelope>"));
		}

		private static void Reply(Stream stream, string status, string contentType, byte[] data)
		{
			Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType
				+ "\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n"));
			Write(stream, data);
		}

		private static void Write(Stream stream, byte[] data)
		{
			stream.Write(data, 0, data.Length);
			stream.Flush();
		}
	}
}
