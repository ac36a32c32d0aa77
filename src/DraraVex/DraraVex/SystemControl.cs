/*
 * Relays DM replies and disconnects to Response subscribers as UI_RESPONSE values and asks DM to
 * open one camera's media.
 */
using System;
using Common;
using DataMan;

namespace DraraVex
{
	/// <summary>DM Response를 UI Response로 바꿔 MainPage에 전달</summary>
	public class SystemControl
	{
		public delegate void DeviceEventSink(object sender, UIEventArgs e);
		public event DeviceEventSink Response;
		public DM DM;
		public uint CameraUID;

		public void Start()
		{
			DM.Event += dm_Event;
			// DM and CameraUID must be set first; dm_Response is not attached here, so the caller
			// has to subscribe it to DM.Response.
			DM.RequestMediaOpen((ushort)Seq.Increment(), CameraUID);
		}

		void dm_Event(DeviceEventArgs e)
		{
			if (e.EventCode == EventCode.ServerDisconnected)
				Raise(UI_RESPONSE.Disconnected, null);
		}

		public void dm_Response(DeviceEventArgs e)
		{
			switch (e.ResponseCode)
			{
				case ResponseCode.SuccessMediaOpen:
					Raise(UI_RESPONSE.ChangeVideoSize, e.Data);
					break;
				case ResponseCode.VideoNone:
				case ResponseCode.VideoOff:
				case ResponseCode.VideoOn:
					// Works because the three codes have the same names in both enums.
					Raise(Enum.Parse<UI_RESPONSE>(e.ResponseCode.ToString()), null);
					break;
			}
		}

		void Raise(UI_RESPONSE code, object data)
		{
			if (Response != null)
				Response(this, new UIEventArgs { Description = code, Data = data });
		}
	}
}
