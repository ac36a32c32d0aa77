/*
 * Talks to the server over TCP in newline-terminated ASCII: Connect opens the control link, the
 * object-list reply builds MediaGateways, and each gateway then gets its own link on the media
 * port. Every link is connected and read on a background thread. Replies reach Response and lost
 * links reach Event through the dispatcher, and nothing is delivered after Disconnect. Media
 * requests look gateways up by camera UID, so they need an object list first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using Common;

namespace DataMan
{
	public enum EventCode { ServerDisconnected }
	public enum ResponseCode { SuccessConnect, FailConnect, SuccessReceiveObjectList, FailReceiveObjectList, SuccessMediaOpen, FailCameraConnect, VideoNone, VideoOff, VideoOn }

	public class DeviceEventArgs : EventArgs
	{
		public EventCode EventCode;
		public ResponseCode ResponseCode;
		public object Data;
	}

	public class CS_Unit
	{
		public uint UID;
	}

	public class MediaGateway
	{
		public List<CS_Unit> Cameras;
		public bool IsConnected;
		internal TcpClient Link = new TcpClient();
	}

	/// <summary>서버 control port와 미디어게이트웨이별 media port 연결</summary>
	public class DM
	{
		public delegate void DeviceEventSink(DeviceEventArgs e);
		public event DeviceEventSink Event;
		public event DeviceEventSink Response;
		public List<MediaGateway> MediaGateways = new List<MediaGateway>();

		string address;
		int mediaPort;
		TcpClient control = new TcpClient();
		bool closed;

		public void Connect(string address, int controlPort, int mediaPort)
		{
			this.address = address;
			this.mediaPort = mediaPort;
			Open(control, controlPort, null);
		}

		public void RequestObjectList(int seq)
		{
			Send(control, "ObjectList " + seq);
		}

		public List<CS_Unit> GetAllCameras()
		{
			return MediaGateways.SelectMany(mg => mg.Cameras).ToList();
		}

		public void RequestMediaOpen(ushort seq, uint cameraUID)
		{
			// First throws InvalidOperationException when no gateway lists the UID.
			MediaGateway mg = MediaGateways.First(g => g.Cameras.Any(cam => cam.UID == cameraUID));
			Send(mg.Link, "MediaOpen " + seq + " " + cameraUID);
		}

		public void RequestMediaClose(ushort seq)
		{
			foreach (MediaGateway mg in MediaGateways.Where(g => g.IsConnected))
				Send(mg.Link, "MediaClose " + seq);
		}

		public void Disconnect()
		{
			// Set before the sockets close, so the ServerDisconnected events that their reader
			// threads then raise are dropped.
			closed = true;
			control.Close();
			foreach (MediaGateway mg in MediaGateways)
				mg.Link.Close();
		}

		static void Send(TcpClient link, string message)
		{
			link.GetStream().Write(Encoding.ASCII.GetBytes(message + "\n"));
		}

		//연결 후 서버가 끊을 때까지 한 줄씩 받음 (mg == null: control port)
		void Open(TcpClient link, int port, MediaGateway mg)
		{
			new Thread(() =>
			{
				try
				{
					link.Connect(address, port);
				}
				catch (Exception)
				{
					Respond(ResponseCode.FailConnect, null);
					return;
				}
				if (mg != null)
					mg.IsConnected = true;
				// A gateway link that connects is reported as SuccessReceiveObjectList, not
				// SuccessConnect.
				Respond(mg == null ? ResponseCode.SuccessConnect : ResponseCode.SuccessReceiveObjectList, null);
				try
				{
					StreamReader reader = new StreamReader(link.GetStream());
					// Ends when the server closes the link (ReadLine gives null) or on any
					// exception, including an unknown response word or a bad number in Receive;
					// both paths then raise ServerDisconnected.
					for (string line; (line = reader.ReadLine()) != null; )
						Receive(line.Split(' '));
				}
				catch (Exception)
				{
				}
				if (mg != null)
					mg.IsConnected = false;
				Raise(Event, new DeviceEventArgs { EventCode = EventCode.ServerDisconnected });
			}) { IsBackground = true }.Start();
		}

		void Receive(string[] words)
		{
			ResponseCode code = Enum.Parse<ResponseCode>(words[0]);
			if (code != ResponseCode.SuccessReceiveObjectList)
			{
				// For example, "SuccessMediaOpen 1001 H264 640 480" gives Data int[] {1001, 0,
				// 640, 480}, where 0 is H264's enum value.
				Respond(code, code == ResponseCode.SuccessMediaOpen ? new int[] { int.Parse(words[1]), (int)Enum.Parse<CodecType>(words[2]), int.Parse(words[3]), int.Parse(words[4]) } : null);
				return;
			}
			// "SuccessReceiveObjectList 1,2 3" gives two gateways with cameras {1, 2} and {3},
			// replacing the earlier list.
			MediaGateways = words.Skip(1).Select(g => new MediaGateway { Cameras = g.Split(',').Select(uid => new CS_Unit { UID = uint.Parse(uid) }).ToList() }).ToList();
			Respond(code, null);
			foreach (MediaGateway mg in MediaGateways)
				Open(mg.Link, mediaPort, mg);
		}

		//Disconnect 후에는 전달하지 않음
		void Raise(DeviceEventSink sink, DeviceEventArgs e)
		{
			Deployment.Current.Dispatcher.BeginInvoke(() =>
			{
				// Checked when the dispatcher runs the action, so events queued before Disconnect
				// are dropped too.
				if (!closed)
					sink(e);
			});
		}

		void Respond(ResponseCode code, object data)
		{
			Raise(Response, new DeviceEventArgs { ResponseCode = code, Data = data });
		}
	}
}
