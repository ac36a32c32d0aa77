/*
 * Plays video from one camera. AutoLogin connects the DM, and each DM response passes through
 * _dm_Response. On a successful connect, that handler requests the object list. Once every media
 * gateway is connected and the camera UID appears in that list, it wires a SystemControl to the DM
 * and starts it. Every response except FailConnect is then forwarded to SystemControl, which
 * reports back through main_Response to set the player's state and error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DataMan;
using Common;
using STWPlayer;

namespace DraraVex
{
    public partial class MainPage : UserControl
    {
		public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(MainPage), null);
		public string Version
		{
			set
			{
				// Dependency properties must be set on the dispatcher thread, so calls from other
				// threads are queued there with BeginInvoke.
				if (this.Dispatcher.CheckAccess() == true)
					this.SetValue(VersionProperty, value);
				else
					this.Dispatcher.BeginInvoke(()=>this.SetValue(VersionProperty, value));
			}
		}

		private DM _dm = new DM();
		private SystemControl main = new SystemControl();
		public uint CameraUID;

        /// <summary>
        /// Once true, it blocks later SuccessReceiveObjectList responses from subscribing
        /// main_Response again or restarting SystemControl.
        /// </summary>
        private bool IsConnect = false; 
		
		public MainPage()
        {
            InitializeComponent();

			this.Version = "v1.00_130826";
				
            _dm.Event += new DM.DeviceEventSink(_dm_Event);
            _dm.Response += new DM.DeviceEventSink(_dm_Response);
        }
		/// <summary>
		/// Runs on garbage collection: it closes the media stream with a new sequence number, then
		/// drops the connection.
		/// </summary>
		~MainPage()
		{
			DebugHelper.WriteLine("[MainPage.~MainPage]");

			if (_dm == null)
				return;
            _dm.RequestMediaClose((ushort)Seq.Increment());
            
            _dm.Disconnect();
			DebugHelper.WriteLine("[MainPage.~MainPage]Media Close");
		}
		#region Run by App.cs
		/// <param name="address">서버IP</param>
		/// <param name="controlPort">control port</param>
		/// <param name="mediaPort">media port</param>
		/// <param name="cameraUID">연결할 카메라번호</param>
        public void AutoLogin(string address, Int32 controlPort, Int32 mediaPort, UInt32 cameraUID)
		{
			_dm.Connect(address, controlPort, mediaPort);
			this.CameraUID = cameraUID;
		}
        #endregion

        #region DM Event
        void _dm_Event(DeviceEventArgs e)
        {
			DebugHelper.WriteLine("[MainPage.DM_Event] " + e.EventCode);
            switch (e.EventCode)
            {
                case EventCode.ServerDisconnected:
                    break;
            }
        }
        #endregion

        #region DM Response = CenterDM Response를 한번 여과후 SystemControl로 전달
        void _dm_Response(DeviceEventArgs e)
        {
			DebugHelper.WriteLine("[MainPage.DM_Response]" + e.ResponseCode);
            switch (e.ResponseCode)
            {
                case ResponseCode.FailCameraConnect:
                    VideoPlayer.Error = "[MG]"+e.ResponseCode;
					break; 
				case ResponseCode.SuccessConnect:
					//서버IP connect 후에 Camera정보 요청
					_dm.RequestObjectList(Seq.Increment());
					break;
				case ResponseCode.FailConnect:
					//최초 서버IP connect Fail -> 소켓해제
					_dm.Disconnect();
					VideoPlayer.Error = "[MG]"+e.ResponseCode;
					// Uses return rather than break, so the failed connect is not forwarded to
					// SystemControl at the end.
					return; 
                case ResponseCode.SuccessReceiveObjectList:
					if (IsConnect == true)
						break;
					// Set optimistically, then cleared if any gateway is still disconnected; a
					// later object-list response retries the check.
					IsConnect = true;

					//모든 미디어게이트웨이가 연결되었는지 체크
					foreach (MediaGateway mg in _dm.MediaGateways)
					{
						if (mg.IsConnected == false)
						{
							IsConnect = false;
						}
					}
					if (IsConnect == true)
					{
						//카메라 체크
						List<CS_Unit> list = _dm.GetAllCameras();
						// If the UID is absent, the page disconnects and shows an error, and
						// SystemControl is never started.
						if (list.FirstOrDefault(cam=>cam.UID==CameraUID) == null)
						{
							//카메라가 설정안되어 있음
							//connect 후에 카메라 UID 체크
							_dm.Disconnect();
							VideoPlayer.Error = "[MG]카메라가 등록되지 않았습니다";
							break;
						}
						main.CameraUID = CameraUID;

						//DM.Response = 하위 모듈에 전달할 Response
						main.Response += new SystemControl.DeviceEventSink(main_Response);
						main.DM = _dm;
						main.Start();
					}
					break;
				case ResponseCode.FailReceiveObjectList:
					_dm.Disconnect();
					VideoPlayer.Error = "[MG]"+e.ResponseCode;
					break; 

            }
            // Every response that reaches this line is forwarded, including ones already handled
            // above.
            main.dm_Response(e);
        }
        void main_Response(object sender, UIEventArgs e)
        {
			DebugHelper.WriteLine("[MainPage.main_Response]" + e.Description);

			switch ((UI_RESPONSE)e.Description)
            {
				case UI_RESPONSE.ChangeVideoSize:
					// Data is laid out as [channel, codec, width, height].
					int[] args = (int[])e.Data;
					int ch = args[0];
					CodecType codec = (CodecType)args[1];
					int width = args[2];
					int height = args[3];
					if (codec == CodecType.H264)
					{
						// Each limit is checked separately: 1920x1200 is rejected because its
						// height exceeds 1080, while 1280x720 starts on channel ch.
						if (width > 1920 || height > 1080)
						{
							this.VideoPlayer.Stop();
                            this.VideoPlayer.Error = "비디오 해상도를 1920x1080 이하로 변경하세요.";
						}
						else
						{
							this.VideoPlayer.Start(ch, width, height);
						}
					}
					else
					{
						this.VideoPlayer.Stop();
						this.VideoPlayer.Error = "비디오 코덱을 H.264로 변경하세요.";
					}
                    break;
				case UI_RESPONSE.VideoNone:
					this.VideoPlayer.Stop();
					this.VideoPlayer.Logo = Visibility.Visible;
					break;
				case UI_RESPONSE.Disconnected:
					this.VideoPlayer.Stop();
					this.VideoPlayer.Error = "DISCONNECTED";
					break;
				case UI_RESPONSE.VideoOff:
					this.VideoPlayer.Stop();
					this.VideoPlayer.Error = "VIDEO OFF";
					break;
				case UI_RESPONSE.VideoOn:
					// In this page Start is called only from ChangeVideoSize, so VideoOn just
					// stops the player and clears the error.
					this.VideoPlayer.Stop();
					this.VideoPlayer.Error = "";
					break;
            }
        }
        #endregion
	}
}
