// Stand-in for the STWPlayer video control, which would decode and draw H.264 video: it prints what it would show.
using System;
using System.Windows;
using System.Windows.Controls;

namespace STWPlayer
{
	public class MediaPlayerCtrl : UserControl
	{
		public string Error { set => Show("Error: " + value); }
		public Visibility Logo { set => Show("Logo: " + value); }
		public void Start(int ch, int width, int height) => Show("Start: ch " + ch + ", " + width + "x" + height);
		public void Stop() => Show("Stop");
		static void Show(string text) => Console.WriteLine("[VideoPlayer] " + text);
	}
}
