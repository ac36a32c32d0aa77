// Stand-in for the Silverlight 5 plug-in (Load, Unload) and the library members DraraVex uses; it prints, not draws.
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Browser;
using System.Windows.Threading;

namespace System.Windows
{
	public class Application
	{
		public static Application Current;
		public UIElement RootVisual;
		public event EventHandler<StartupEventArgs> Startup;
		public event EventHandler Exit;
		public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

		public Application() => Current = this;
		public bool IsRunningOutOfBrowser => HtmlPage.Document == null;
		public void Load(IDictionary<string, string> initParams)
			=> Deployment.Current.Dispatcher.BeginInvoke(() => Startup(this, new StartupEventArgs { InitParams = initParams }));
		public void Unload() => Deployment.Current.Dispatcher.BeginInvoke(() =>
		{
			Exit(this, EventArgs.Empty);
			RootVisual.GetType().GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(RootVisual, null);
		});
		internal void Fail(Exception e) => UnhandledException(this, new ApplicationUnhandledExceptionEventArgs { ExceptionObject = e });
	}
	public class StartupEventArgs : EventArgs { public IDictionary<string, string> InitParams; }
	public class ApplicationUnhandledExceptionEventArgs : EventArgs { public Exception ExceptionObject; public bool Handled; }
	public class DependencyObject
	{
		static Dispatcher ui = new Dispatcher();
		public Dispatcher Dispatcher => ui;
		/// <summary>
		/// Only prints the value, while Silverlight stores it.
		/// </summary>
		public void SetValue(DependencyProperty p, object value) => Console.WriteLine("[" + GetType().Name + "] " + value);
	}
	public class Deployment : DependencyObject { public static Deployment Current = new Deployment(); }
	public class DependencyProperty
	{
		public static DependencyProperty Register(string name, Type type, Type owner, PropertyMetadata metadata) => new DependencyProperty();
	}
	public class PropertyMetadata { }
	public class UIElement : DependencyObject { }
	public enum Visibility { Visible, Collapsed }
}
namespace System.Windows.Threading
{
	// The UI thread: one action at a time, run at once; what it throws goes to UnhandledException.
	public class Dispatcher
	{
		/// <summary>
		/// True only inside a BeginInvoke on this thread, whereas Silverlight's CheckAccess is true
		/// on the UI thread.
		/// </summary>
		public bool CheckAccess() => Monitor.IsEntered(this);
		/// <summary>
		/// Runs the action at once on the calling thread under a lock, while Silverlight queues it
		/// to the UI thread and returns.
		/// </summary>
		public void BeginInvoke(Action a)
		{
			lock (this)
				try { a(); }
				catch (Exception e) { Application.Current.Fail(e); }
		}
	}
}
namespace System.Windows.Controls
{
	public class UserControl : UIElement { public UIElement Content; }
	public class Grid : UIElement { public List<UIElement> Children = new List<UIElement>(); }
	public class Canvas : UIElement { }
}
namespace System.Windows.Browser
{
	public class HtmlDocument { public Uri DocumentUri; }
	public class HtmlWindow
	{
		public void Eval(string script) => Console.WriteLine("[HtmlPage] " + script);
	}
	public static class HtmlPage
	{
		public static HtmlDocument Document;
		public static HtmlWindow Window = new HtmlWindow();
	}
}
namespace System.Windows.Ink { class Stroke { } }
namespace System.Windows.Documents { class Run { } }
namespace System.Windows.Media.Animation { class Storyboard { } }
