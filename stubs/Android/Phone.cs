// The stand-in phone (no Android runs here): launches an activity and drives its lifecycle as Android
// does; runs the app's work one piece at a time, as a main thread would; after each change writes
// what the current page shows; and takes taps as a finger would, so the pages' bindings run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android
{
    public static class Phone
    {
        static readonly object mainThread = new object();
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly Dictionary<Element, IVisualElementRenderer> renderers = new Dictionary<Element, IVisualElementRenderer>();
        static int pending;
        static Exception crash;
        static bool foreground;
        static string screen;

        public static App.Activity Activity { get; private set; }

        /// <summary>True once the app has closed itself.</summary>
        public static bool Closed => Activity.IsFinishing;

        /// <summary>Starts the app's process with this activity: create, start, resume.</summary>
        public static void Launch<TActivity>() where TActivity : App.Activity, new()
        {
            renderers.Clear();
            screen = null;
            Run(() =>
            {
                Activity = new TActivity();
                App.Application.Context = new App.Application();
                Activity.Create();
                if (!Activity.IsFinishing)
                    Start();
            });
        }

        public static void Foreground() => Run(Start);

        static void Start()
        {
            Activity.Start();
            Activity.Resume();
            foreground = true;
        }

        public static void Background() => Run(() =>
        {
            if (!foreground)
                return;
            foreground = false;
            Activity.Pause();
            Activity.Stop();
        });

        /// <summary>Presses the button with this text, or the tappable view around a label with it.</summary>
        public static void Tap(string text) => Run(() =>
        {
            var target = Visible(CurrentPage).FirstOrDefault(e => (e as Button)?.Text == text || (e as Label)?.Text == text);
            if (target is Button button)
            {
                ((IButtonController)button).SendClicked();
                return;
            }
            while (target != null && !(target is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                target = target.Parent;
            if (target is View tappable)
                tappable.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tappable);
            else
                Console.WriteLine("nothing to tap: " + text);
        });

        /// <summary>Selects the n-th item (from 1) of the page's list.</summary>
        public static void Select(int n) => Run(() =>
        {
            var list = Visible(CurrentPage).OfType<SelectableItemsView>().First();
            var item = list.ItemsSource?.Cast<object>().ElementAtOrDefault(n - 1);
            if (item == null)
                Console.WriteLine("nothing to select: " + n);
            else
                list.SelectedItem = item;
        });

        /// <summary>Shows a page: the platform takes it, each view with an exported renderer gets one, and it appears.</summary>
        internal static void Show(Page page)
        {
            foreach (var element in All(page))
            {
                if (element is VisualElement visual)
                    visual.IsPlatformEnabled = true;
                var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, Activity);
                if (renderer != null)
                {
                    renderers[element] = renderer;
                    renderer.SetElement((VisualElement)element);
                }
            }
            if (page is NavigationPage navigation)
                navigation.Pushed += (sender, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    stack[stack.Count - 2].SendDisappearing();
                    Show(e.Page);
                };
            page.SendAppearing();
        }

        /// <summary>Runs work on the main thread a moment later, as a callback from elsewhere arrives.</summary>
        internal static void Later(Action work, int milliseconds = 100)
        {
            Interlocked.Increment(ref pending);
            Task.Delay(milliseconds).ContinueWith(_ =>
            {
                OnMainThread(work);
                Interlocked.Decrement(ref pending);
            });
        }

        /// <summary>Runs the work on the main thread, waits until the app's work for it has ended, then shows the screen.</summary>
        public static void Run(Action work)
        {
            OnMainThread(work);
            while (Volatile.Read(ref pending) > 0)
                Thread.Sleep(10);
            var failure = Interlocked.Exchange(ref crash, null);
            if (failure != null)
                throw new InvalidOperationException("the app crashed", failure);
            WriteScreen();
        }

        static void OnMainThread(Action work)
        {
            lock (mainThread)
            {
                var previous = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(context);
                try
                {
                    work();
                    // A finishing activity leaves the screen: pause and stop, as Android does.
                    if (Activity?.IsFinishing == true && foreground)
                    {
                        foreground = false;
                        Activity.Pause();
                        Activity.Stop();
                    }
                }
                catch (Exception e)
                {
                    crash = crash ?? e;
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(previous);
                }
            }
        }

        static Page CurrentPage => Xamarin.Forms.Application.Current.MainPage is NavigationPage navigation
            ? navigation.CurrentPage : Xamarin.Forms.Application.Current.MainPage;

        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        static IEnumerable<Element> Visible(Element element) => (element as VisualElement)?.IsVisible == false
            ? Enumerable.Empty<Element>()
            : new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Visible));

        static void WriteScreen()
        {
            if (Activity == null || Activity.IsFinishing)
                return;
            var text = new StringBuilder("screen: " + CurrentPage.GetType().Name + "\n");
            foreach (var element in Visible(CurrentPage))
            {
                if (element is Label label)
                    text.AppendLine("  " + label.Text);
                else if (element is Button button)
                    text.AppendLine("  [" + button.Text + "]");
                else if (element is ItemsView list)
                {
                    var count = list.ItemsSource?.Cast<object>().Count() ?? 0;
                    text.AppendLine("  list of " + count + (count == 0 ? ": " + list.EmptyView : ""));
                }
                if (renderers.TryGetValue(element, out var renderer) && renderer.NativeView != null)
                    text.AppendLine("  " + renderer.NativeView);
            }
            if (text.ToString() != screen)
                Console.Write(screen = text.ToString());
        }

        /// <summary>Continuations of the app's awaits come back to the main thread; its async work counts as pending.</summary>
        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Later(() => d(state), 0);
            public override void Send(SendOrPostCallback d, object state) => OnMainThread(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref pending);
            public override void OperationCompleted() => Interlocked.Decrement(ref pending);
        }
    }
}
