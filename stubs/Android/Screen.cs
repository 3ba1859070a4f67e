// Stand-in for the Android host's screen: a headless screen that prints the visible page and takes typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.Host
{
    /// <summary>
    /// Does the renderers' part: pages that come into and leave view get Appearing and Disappearing, alerts
    /// wait for an answer, and each interactive element of the visible page gets a number.
    /// </summary>
    public static class Screen
    {
        private static readonly object __printLock = new object();
        private static readonly List<string> __transcript = new List<string>();
        private static readonly HostNavigation __navigation = new HostNavigation();
        private static readonly Queue<AlertArguments> __alerts = new Queue<AlertArguments>();
        private static readonly List<Shown> __shown = new List<Shown>();
        private static List<Page> __visible = new List<Page>();
        private static Application __application;
        private static Page __mainPage;

        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// Every line printed besides the pages: toasts, alerts and errors.
        /// </summary>
        public static IReadOnlyList<string> Transcript
        {
            get { lock (__printLock) return __transcript.ToList(); }
        }

        public static void Print(string line)
        {
            lock (__printLock)
            {
                __transcript.Add(line);
                Output.WriteLine(line);
            }
        }

        /// <summary>
        /// Starts the activity marked MainLauncher among the assemblies beside this program, as Android does.
        /// </summary>
        public static void Launch()
        {
            // Android gives every app its personal folder.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            var activity = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
                .SelectMany(LauncherActivities)
                .First();
            MainThread.Invoke(() =>
            {
                ((App.Activity)Activator.CreateInstance(activity)).PerformCreate(new OS.Bundle());
                return 0;
            });
        }

        private static IEnumerable<Type> LauncherActivities(string path)
        {
            try
            {
                return Assembly.LoadFrom(path).GetTypes()
                    .Where(t => t.GetCustomAttribute<App.ActivityAttribute>()?.MainLauncher == true).ToList();
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        internal static void Show(Application application)
        {
            if (__application != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(__application, Page.AlertSignalName);
            __application = application;
            __alerts.Clear();
            application.NavigationProxy.Inner = __navigation;
            MessagingCenter.Subscribe<Page, AlertArguments>(application, Page.AlertSignalName, (page, alert) =>
            {
                __alerts.Enqueue(alert);
                Print(Describe(alert));
            });
            MainThread.AfterWork -= Reconcile;
            MainThread.AfterWork += Reconcile;
        }

        private static string Describe(AlertArguments alert)
        {
            var accept = alert.Accept != null ? $"accept: {alert.Accept} | " : string.Empty;
            return $"alert: {alert.Title}: {alert.Message} [{accept}cancel: {alert.Cancel}]";
        }

        /// <summary>
        /// Sends Disappearing to the pages that left view and Appearing to those that came into it.
        /// </summary>
        private static void Reconcile()
        {
            for (int round = 0; round < 10 && __application != null; round++)
            {
                if (__application.MainPage != __mainPage)
                {
                    __mainPage = __application.MainPage;
                    __navigation.Modals.Clear();
                }
                var visible = new List<Page>();
                AddVisible(__navigation.Modals.LastOrDefault() ?? __mainPage, visible);
                if (visible.SequenceEqual(__visible))
                    return;
                var gone = __visible.Except(visible).Reverse().ToList();
                var come = visible.Except(__visible).ToList();
                __visible = visible;
                foreach (var page in gone)
                    page.SendDisappearing();
                foreach (var page in come)
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            }
        }

        private static void AddVisible(Page page, List<Page> visible)
        {
            if (page == null)
                return;
            visible.Add(page);
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    AddVisible(masterDetail.Master, visible);
                    AddVisible(masterDetail.Detail, visible);
                    break;
                case NavigationPage navigation:
                    AddVisible(navigation.CurrentPage, visible);
                    break;
                case TabbedPage tabbed:
                    AddVisible(tabbed.CurrentPage, visible);
                    break;
            }
        }

        #region commands

        public static string Look() => MainThread.Invoke(Render);

        public static void Tap(string target) => Act(target, "tap", null);

        public static void Type(string target, string text) => Act(target, "type", text);

        public static void Select(string target) => Act(target, "select", null);

        public static void Back()
        {
            MainThread.Invoke(() =>
            {
                if (__navigation.Modals.Count > 0)
                    __mainPage.Navigation.PopModalAsync();
                else if (!__mainPage.SendBackButtonPressed())
                    Print("back: nothing to go back to");
                return 0;
            });
        }

        /// <summary>
        /// Answers the oldest open alert; an alert with one button has only its cancel button.
        /// </summary>
        public static void Answer(bool accept)
        {
            MainThread.Invoke(() =>
            {
                if (__alerts.Count == 0)
                    throw new InvalidOperationException("no alert is open");
                var alert = __alerts.Dequeue();
                alert.SetResult(accept && alert.Accept != null);
                return 0;
            });
        }

        /// <summary>
        /// Runs one typed command and gives what the screen then shows; "quit" gives null.
        /// </summary>
        public static string Run(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var rest = words.Length > 1 ? words[1] : string.Empty;
            try
            {
                switch (words.FirstOrDefault())
                {
                    case null: break;
                    case "quit": return null;
                    case "look": break;
                    case "tap": Tap(rest); break;
                    case "select": Select(rest); break;
                    case "back": Back(); break;
                    case "answer": Answer(rest == "accept"); break;
                    case "network": Network.Set(rest); break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest))); break;
                    case "type":
                        var parts = rest.Split(' ', 2);
                        Type(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
                        break;
                    default: throw new ArgumentException("commands: tap, type, select, back, answer, network, wait, look, quit");
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is FormatException)
            {
                Print("error: " + ex.Message);
            }
            return Look();
        }

        private static void Act(string target, string verb, string text)
        {
            MainThread.Invoke(() =>
            {
                Render();
                var shown = Find(target, verb);
                if (!shown.Enabled)
                    throw new InvalidOperationException($"'{shown.Label}' is disabled");
                shown.Action(text);
                return 0;
            });
        }

        private static Shown Find(string target, string verb)
        {
            var candidates = __shown.Where(s => s.Verbs.Contains(verb)).ToList();
            return (int.TryParse(target, out var number) ? candidates.FirstOrDefault(s => s.Number == number) : null)
                ?? candidates.FirstOrDefault(s => string.Equals(s.Label, target, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(s => s.Label.StartsWith(target, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"nothing to {verb} named '{target}'");
        }

        #endregion

        #region rendering

        private static string Render()
        {
            __shown.Clear();
            var text = new StringBuilder();
            RenderPage(__navigation.Modals.LastOrDefault() ?? __mainPage, text, "");
            foreach (var alert in __alerts)
                text.AppendLine(Describe(alert));
            return text.ToString();
        }

        private static void RenderPage(Page page, StringBuilder text, string indent)
        {
            switch (page)
            {
                case null:
                    return;
                case MasterDetailPage masterDetail:
                    text.AppendLine(indent + "menu:");
                    RenderPage(masterDetail.Master, text, indent + "  ");
                    text.AppendLine(indent + "detail:");
                    RenderPage(masterDetail.Detail, text, indent + "  ");
                    return;
                case NavigationPage navigation:
                    RenderPage(navigation.CurrentPage, text, indent);
                    return;
            }
            text.AppendLine($"{indent}== {page.Title} ==");
            foreach (var item in page.ToolbarItems.Where(i => i != null))
                Add(text, indent, item.Text + " (toolbar)", item.Text, item.IsEnabled, _ => ((IMenuItemController)item).Activate(), "tap");
            if (page is TabbedPage tabbed)
            {
                foreach (var tab in tabbed.Children)
                    Add(text, indent, "tab: " + tab.Title + (tab == tabbed.CurrentPage ? " (shown)" : ""), tab.Title, true, _ => tabbed.CurrentPage = tab, "tap");
                RenderPage(tabbed.CurrentPage, text, indent + "  ");
            }
            else if (page is ContentPage content)
            {
                RenderView(content.Content, text, indent + "  ");
            }
        }

        private static void RenderView(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case null:
                    return;
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                        text.AppendLine(indent + label.Text);
                    return;
                case Button button:
                    Add(text, indent, $"({button.Text})", button.Text, IsEnabled(button), _ => ((IButtonController)button).SendClicked(), "tap");
                    return;
                case Entry entry:
                    Add(text, indent, $"<{entry.Placeholder}: {entry.Text}>", entry.Placeholder ?? string.Empty, IsEnabled(entry), value => TypeInto(entry, value), "type");
                    return;
                case Switch toggle:
                    Add(text, indent, "switch " + (toggle.IsToggled ? "on" : "off"), "switch", IsEnabled(toggle), _ => toggle.IsToggled = !toggle.IsToggled, "tap");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        text.AppendLine(indent + "(busy)");
                    return;
                case ListView list:
                    RenderList(list, text, indent);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                RenderView(child, text, indent);
        }

        private static void RenderList(ListView list, StringBuilder text, string indent)
        {
            var cells = list.TemplatedItems;
            for (int index = 0; index < cells.Count; index++)
            {
                var cell = cells[index];
                var row = index;
                var label = cell is TextCell textCell ? string.Join(" - ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))) : $"row {index + 1}";
                Add(text, indent, "row: " + label, label, IsEnabled(list), _ => list.NotifyRowTapped(row, cell), "select", "tap");
                if (cell is ViewCell viewCell)
                    RenderView(viewCell.View, text, indent + "  ");
                foreach (var action in cell.ContextActions)
                    Add(text, indent + "  ", action.Text + " (context action)", action.Text, action.IsEnabled && IsEnabled(list), _ => ((IMenuItemController)action).Activate(), "tap");
            }
        }

        /// <summary>
        /// Clears the entry, then types the text a key at a time, as the keyboard does.
        /// </summary>
        private static void TypeInto(Entry entry, string value)
        {
            entry.Text = string.Empty;
            foreach (var key in value)
                entry.Text += key;
        }

        private static bool IsEnabled(VisualElement element)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is VisualElement visual && !visual.IsEnabled)
                    return false;
            return true;
        }

        private static void Add(StringBuilder text, string indent, string shown, string label, bool enabled, Action<string> action, params string[] verbs)
        {
            var number = __shown.Count + 1;
            __shown.Add(new Shown { Number = number, Label = label ?? string.Empty, Enabled = enabled, Action = action, Verbs = verbs });
            text.AppendLine($"{indent}[{number}] {shown}{(enabled ? "" : " (disabled)")}");
        }

        private class Shown
        {
            public int Number;
            public string Label;
            public bool Enabled;
            public Action<string> Action;
            public string[] Verbs;
        }

        #endregion

        /// <summary>
        /// The modal stack, as Android's platform keeps it.
        /// </summary>
        private class HostNavigation : INavigation
        {
            public readonly List<Page> Modals = new List<Page>();

            public IReadOnlyList<Page> ModalStack => Modals;

            public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            /// <summary>
            /// The animated flag is ignored and the returned task is already complete, whereas on
            /// Android the task finishes only once the modal is shown.
            /// </summary>
            public Task PushModalAsync(Page page, bool animated)
            {
                Modals.Add(page);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var page = Modals.Last();
                Modals.Remove(page);
                return Task.FromResult(page);
            }

            public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
            public Task<Page> PopAsync() => throw new NotSupportedException();
            public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
            public Task PopToRootAsync() => throw new NotSupportedException();
            public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
            public Task PushAsync(Page page) => throw new NotSupportedException();
            public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
            public void RemovePage(Page page) => throw new NotSupportedException();
        }
    }
}
