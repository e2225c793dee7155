// Stand-in for Xamarin.Forms.Platform.Android (not served; no Android runs here): Forms.Init sets the
// platform services, keeps Application.Properties in a file of the app's storage and answers alerts;
// FormsAppCompatActivity shows the app's pages on the stand-in phone and passes on its lifecycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly object alerts = new object();

        /// <summary>An alert is written and answered with its accept button, or else its cancel button.</summary>
        static Forms() => MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, alert) =>
        {
            // Every alert is answered at once, with accept when it has one; Xamarin.Forms on
            // Android instead shows a dialog and waits for the user's choice.
            Console.WriteLine("alert: " + alert.Title + ": " + alert.Message + " [" + (alert.Accept ?? alert.Cancel) + "]");
            alert.SetResult(alert.Accept != null);
        });

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices((Activity)activity);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PropertiesStore : IDeserializer
        {
            static string File => Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(
                System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>());

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(properties));
                return Task.CompletedTask;
            }
        }

        class PlatformServices : IPlatformServices
        {
            readonly Activity activity;

            public PlatformServices(Activity activity) => this.activity = activity;

            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light here, while Xamarin.Forms on Android follows the device's dark or light
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => Phone.Later(action, 0);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public void QuitApplication() => activity.Finish();
            /// <summary>
            /// Every named size is 14 in this stub, whereas Android's Forms gives different sizes
            /// for Micro, Small, Medium and Large.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            public Ticker CreateTicker() => throw new NotSupportedException("no animations on the stand-in phone");
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("no network on the stand-in phone");
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the stand-in phone");
            /// <summary>
            /// Throws in this stub, while Xamarin.Forms on Android calls the callback on each
            /// interval until it returns false.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException("no timers on the stand-in phone");
            public void OpenUriAction(Uri uri) => throw new NotSupportedException("Device.OpenUri is not used; Browser stands in");
            public string GetHash(string input) => throw new NotSupportedException("no image cache on the stand-in phone");
            public string GetMD5Hash(string input) => GetHash(input);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Shows the app's main page and each page pushed on it; start, resume and pause reach the app.</summary>
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool started, paused;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Phone.Show(application.MainPage);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
                application.SendStart();
            started = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!paused)
                return;
            paused = false;
            application.SendResume();
            application.MainPage.SendAppearing();
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application.MainPage.SendDisappearing();
            application.SendSleep();
        }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
        object NativeView { get; }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : class
    {
        protected ViewRenderer(Context context) => Context = context;

        protected Context Context { get; }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        object IVisualElementRenderer.NativeView => Control;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }
}
