// Stand-in for what the Silverlight build makes of the XAML, and for the page that loads the application:
// args[0] the page's address (none: out of the browser), the rest initParams key=value.
using System.Linq;
using System.Windows.Browser;
using System.Windows.Controls;
using STWPlayer;

namespace DraraVex
{
	public partial class App
	{
		private void InitializeComponent() { }

		static void Main(string[] args)
		{
			if (args.Length > 0)
				HtmlPage.Document = new HtmlDocument { DocumentUri = new System.Uri(args[0]) };
			App app = new App();
			app.Load(args.Skip(1).Select(a => a.Split('=', 2)).ToDictionary(p => p[0], p => p[1]));
			System.Console.In.ReadToEnd();
			app.Unload();
		}
	}

	public partial class MainPage
	{
		internal Grid LayoutRoot;
		internal Canvas CanvasMenu;
		internal MediaPlayerCtrl VideoPlayer;

		private void InitializeComponent()
		{
			Content = LayoutRoot = new Grid();
			LayoutRoot.Children.Add(CanvasMenu = new Canvas());
			LayoutRoot.Children.Add(VideoPlayer = new MediaPlayerCtrl());
		}
	}
}
