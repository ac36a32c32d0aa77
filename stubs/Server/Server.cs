// Stand-in for the DraraVex server and its cameras, on 127.0.0.1:4510 and :4511. args[0]: the camera list, read
// for each request, a line "gateway uid codec width height" a camera. Input "uid VideoOff|VideoOn|VideoNone" goes
// to the connection that opened that camera.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

class Server
{
	static string list;
	static ConcurrentDictionary<string, StreamWriter> opened = new ConcurrentDictionary<string, StreamWriter>();

	static void Main(string[] args)
	{
		list = args[0];
		Listen(4510);
		Listen(4511);
		for (string line; (line = Console.ReadLine()) != null; )
		{
			string[] w = line.Split(' ');
			try
			{
				StreamWriter writer = opened[w[0]];
				Send(writer, w[1]);
				if (w[1] == "VideoOn")
					Send(writer, MediaOpen(w[0]));
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
	}

	static void Listen(int port)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}).Start();
	}

	static void Serve(TcpClient client)
	{
		StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
		try
		{
			StreamReader reader = new StreamReader(client.GetStream());
			for (string line; (line = reader.ReadLine()) != null; )
			{
				Console.WriteLine(line);
				string[] w = line.Split(' ');
				if (w[0] == "ObjectList")
					Send(writer, ObjectList());
				if (w[0] == "MediaOpen")
					Send(opened[w[2]] = writer, MediaOpen(w[2]));
			}
		}
		catch (Exception)
		{
		}
	}

	static void Send(StreamWriter writer, string text)
	{
		lock (writer)
			writer.WriteLine(text);
	}

	static string ObjectList()
	{
		try
		{
			return "SuccessReceiveObjectList " + string.Join(" ", Cameras().GroupBy(c => c[0]).Select(g => string.Join(",", g.Select(c => c[1]))));
		}
		catch (IOException)
		{
			return "FailReceiveObjectList";
		}
	}

	static string MediaOpen(string uid)
	{
		string[] cam = Cameras().FirstOrDefault(c => c[1] == uid);
		return cam == null || cam.Length < 5 ? "FailCameraConnect" : "SuccessMediaOpen " + uid + " " + string.Join(" ", cam.Skip(2));
	}

	static string[][] Cameras() => File.ReadAllLines(list).Select(l => l.Split(' ')).ToArray();
}
