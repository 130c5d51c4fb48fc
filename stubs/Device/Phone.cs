// Stand-in for the Android phone: installs the app's data folder, launches the app's MainLauncher
// activity, acts on the views as a user would and reads back the screen. Tests drive it in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Firebase.Messaging;

namespace ZallabexDevice
{
    // A command the device cannot carry out (unknown id, no dialog, ...).
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }

    public class Phone
    {
        public static readonly TimeSpan QuietPeriod = TimeSpan.FromMilliseconds(300);
        public static readonly TimeSpan SettleLimit = TimeSpan.FromSeconds(20);

        readonly Assembly app;
        readonly List<string> recent = new List<string>();

        // dataDir becomes the app's private folder: HOME (Environment.SpecialFolder.Personal, where the
        // app keeps its SQLite file), the shared preferences and the device token live there.
        public Phone(string dataDir, string appAssembly = "Zallabex")
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            // .NET resolves Personal through the XDG documents folder of HOME; the phone makes it HOME itself.
            Environment.SetEnvironmentVariable("HOME", DataDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataDir, ".config"));
            Directory.CreateDirectory(Path.Combine(DataDir, ".config"));
            File.WriteAllText(Path.Combine(DataDir, ".config", "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + DataDir + "\"\n");
            HttpMonitor.Install();
            app = Assembly.Load(appAssembly);
            Os.Reset(DataDir);
        }

        public string DataDir { get; }

        // The activity on top of the back stack (null once the app has closed).
        public Activity TopActivity
        {
            get { return ActivityManager.Top; }
        }

        public Dialog OpenDialog
        {
            get { return Os.TopDialog; }
        }

        // Starts the activity marked [Activity(MainLauncher = true)], settles and returns the screen.
        public string Start()
        {
            return Start(null);
        }

        // The same with extras on the launcher's intent, as Android starts the app when a notification
        // is tapped while the app is not running (its data keys become the extras).
        public string Start(IDictionary<string, string> extras)
        {
            var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null)
            {
                throw new InvalidOperationException("the app has no [Activity(MainLauncher = true)]");
            }
            recent.Clear();
            // A launch starts the app anew: the activities and dialogs of an earlier launch are gone.
            UiThread.Main.Invoke(() =>
            {
                ActivityManager.Reset();
                lock (Os.Dialogs)
                {
                    Os.Dialogs.Clear();
                }
            }, SettleLimit);
            var intent = new Intent(Application.Context, launcher);
            foreach (var extra in extras ?? new Dictionary<string, string>())
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            UiThread.Main.Post(() => Application.Context.StartActivity(intent));
            Settle();
            return Screen();
        }

        // Runs one device command, lets the UI thread settle and returns the screen (after a
        // one-line "error: ..." when the command could not be carried out).
        public string Run(string command)
        {
            recent.Clear();
            string error = null;
            try
            {
                Execute(command.Trim());
            }
            catch (CommandException e)
            {
                error = "error: " + e.Message;
            }
            Settle();
            return error == null ? Screen() : error + Environment.NewLine + Screen();
        }

        // Waits until the UI queue has been empty and no HTTP request in flight for the quiet period (at most SettleLimit).
        public void Settle()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            TimeSpan? quietSince = null;
            while (clock.Elapsed < SettleLimit)
            {
                if (UiThread.Main.IsIdle((long)QuietPeriod.TotalMilliseconds) && HttpMonitor.InFlight == 0)
                {
                    quietSince = quietSince ?? clock.Elapsed;
                    if (clock.Elapsed - quietSince >= QuietPeriod)
                    {
                        return;
                    }
                }
                else
                {
                    quietSince = null;
                }
                Thread.Sleep(10);
            }
        }

        // The screen: top activity, open dialog and its views, pending camera/gallery request, what the
        // device showed since the last command (toasts, other apps, crashes), the notification tray.
        public string Screen()
        {
            recent.AddRange(Os.TakeEvents());
            var screen = new StringBuilder();
            Action read = () =>
            {
                var top = TopActivity;
                screen.AppendLine(top == null ? "activity: (none, the app is closed)" : "activity: " + top.GetType().Name + " \"" + top.Title + "\"");
                if (top != null)
                {
                    ScreenReader.Write(screen, top.Content, "  ");
                }
                var dialog = OpenDialog;
                if (dialog != null)
                {
                    screen.Append("dialog:");
                    if (dialog.Heading != null)
                    {
                        screen.Append(" \"").Append(dialog.Heading).Append('"');
                    }
                    if (dialog.Message != null)
                    {
                        screen.Append(' ').Append(dialog.Message);
                    }
                    screen.AppendLine();
                    if (dialog.Buttons.Count > 0)
                    {
                        screen.Append("  buttons: ").AppendLine(string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
                    }
                    ScreenReader.Write(screen, dialog.Content, "  ");
                }
            };
            if (!UiThread.Main.Invoke(() => Os.Guard(read), TimeSpan.FromSeconds(2)))
            {
                screen.Clear();
                screen.AppendLine("(the UI thread is busy; read without it)");
                try
                {
                    read();
                }
                catch (Exception e)
                {
                    screen.AppendLine("(the screen could not be read: " + e.Message + ")");
                }
            }
            var request = ActivityManager.Request;
            if (request != null)
            {
                screen.AppendLine(request.Kind + ": waiting for a picture (" + request.Kind + " FILE, or cancel)");
            }
            foreach (var line in recent)
            {
                screen.AppendLine(line);
            }
            lock (Os.Tray)
            {
                if (Os.Tray.Count > 0)
                {
                    screen.AppendLine("tray:");
                    for (int i = 0; i < Os.Tray.Count; i++)
                    {
                        screen.Append("  [").Append(i).Append("] ").Append(Os.Tray[i].Title).Append(": ").AppendLine(Os.Tray[i].Text);
                    }
                }
            }
            return screen.ToString();
        }

        void Execute(string command)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string rest = words.Length > 1 ? command.Substring(command.IndexOf(' ')).Trim() : "";
            switch (words[0])
            {
                case "tap":
                    Need(words, 2, "tap ID [N [CHILD]]");
                    OnUi(() => Tap(words));
                    break;
                case "type":
                    Need(words, 2, "type ID TEXT");
                    string text = rest.Substring(words[1].Length).TrimStart();
                    OnUi(() =>
                    {
                        var field = Find(words[1]) as TextView ?? throw new CommandException(words[1] + " is not a text field");
                        Enabled(field, words[1]);
                        field.RequestFocus();
                        // The whole text goes in through one assignment, where typing on a device
                        // enters it one key at a time.
                        field.Text = text;
                        field.ClearFocus();
                    });
                    break;
                case "check":
                    Need(words, 2, "check ID");
                    OnUi(() =>
                    {
                        var box = Find(words[1]) as CheckBox ?? throw new CommandException(words[1] + " is not a check box");
                        Enabled(box, words[1]);
                        box.PerformClick();
                    });
                    break;
                case "refresh":
                    Need(words, 2, "refresh ID");
                    OnUi(() => (Find(words[1]) as SwipeRefreshLayout ?? throw new CommandException(words[1] + " is not a pull-to-refresh layout")).Pull());
                    break;
                case "page":
                    Need(words, 3, "page ID N");
                    OnUi(() =>
                    {
                        var pager = Find(words[1]) as ViewPager ?? throw new CommandException(words[1] + " is not a pager");
                        int page = Number(words[2]);
                        if (page < 0 || page >= pager.PageCount)
                        {
                            throw new CommandException(words[1] + " has no page " + page);
                        }
                        pager.Select(page);
                    });
                    break;
                case "button":
                    Need(words, 2, "button LABEL");
                    OnUi(() =>
                    {
                        var dialog = OpenDialog ?? throw new CommandException("no dialog is open");
                        if (!dialog.Buttons.Any(b => string.Equals(b, rest, StringComparison.OrdinalIgnoreCase)))
                        {
                            throw new CommandException("the dialog has no button \"" + rest + "\"");
                        }
                        dialog.Press(rest);
                    });
                    break;
                case "back":
                    OnUi(Back);
                    break;
                case "camera":
                case "gallery":
                    Need(words, 2, words[0] + " FILE");
                    OnUi(() =>
                    {
                        if (ActivityManager.Request == null || ActivityManager.Request.Kind != words[0])
                        {
                            throw new CommandException("the app is not waiting for the " + words[0]);
                        }
                        if (!File.Exists(rest))
                        {
                            throw new CommandException("no such file: " + rest);
                        }
                        ActivityManager.Answer(rest);
                    });
                    break;
                case "cancel":
                    OnUi(() =>
                    {
                        if (ActivityManager.Request == null)
                        {
                            throw new CommandException("nothing to cancel");
                        }
                        ActivityManager.Answer(null);
                    });
                    break;
                case "push":
                    Push(words.Skip(1));
                    break;
                case "notification":
                    Need(words, 2, "notification N");
                    OnUi(() =>
                    {
                        int index = Number(words[1]);
                        lock (Os.Tray)
                        {
                            if (index < 0 || index >= Os.Tray.Count)
                            {
                                throw new CommandException("no notification " + index + " in the tray");
                            }
                        }
                        NotificationManager.Tap(index);
                    });
                    break;
                case "wait":
                    Need(words, 2, "wait SECONDS");
                    if (!double.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds) || seconds < 0)
                    {
                        throw new CommandException("not a number of seconds: " + words[1]);
                    }
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    break;
                case "screen":
                case "quit":
                    break;
                default:
                    throw new CommandException("unknown command: " + words[0] + " (tap, type, check, refresh, page, button, back, camera, gallery, cancel, push, notification, wait, screen, quit)");
            }
        }

        static void Need(string[] words, int count, string usage)
        {
            if (words.Length < count)
            {
                throw new CommandException("usage: " + usage);
            }
        }

        static int Number(string word)
        {
            if (!int.TryParse(word, out int number))
            {
                throw new CommandException("not a number: " + word);
            }
            return number;
        }

        static void Enabled(View view, string name)
        {
            if (!view.Enabled)
            {
                throw new CommandException(name + " is disabled");
            }
        }

        // Runs a command step on the UI thread; app exceptions are logged as crashes there.
        static void OnUi(Action action)
        {
            CommandException error = null;
            bool done = UiThread.Main.Invoke(() =>
            {
                try
                {
                    action();
                }
                catch (CommandException e)
                {
                    error = e;
                }
            }, SettleLimit);
            // A blocked UI thread becomes a command error only after SettleLimit, 20 seconds,
            // where Android shows its not-responding dialog after about 5 seconds of blocked
            // input; nothing takes the posted action off the queue, so it still runs once the
            // thread is free.
            if (!done)
            {
                throw new CommandException("the app is not responding (its UI thread is busy); the action stays queued");
            }
            if (error != null)
            {
                throw error;
            }
        }

        // A view by name ("id" or "id#2"): in the open dialog first, then in the top activity.
        View Find(string name)
        {
            var dialog = OpenDialog;
            var top = TopActivity;
            foreach (var root in new View[] { dialog?.Content, top?.Content })
            {
                if (root == null)
                {
                    continue;
                }
                var found = ScreenReader.NamedViews(root).FirstOrDefault(p => p.Key == name || p.Key == name + "#1").Value;
                if (found != null)
                {
                    return found;
                }
            }
            if (top == null && dialog == null)
            {
                throw new CommandException("no activity is on screen");
            }
            throw new CommandException("no visible view " + name + " on screen");
        }

        void Tap(string[] words)
        {
            var view = Find(words[1]);
            Enabled(view, words[1]);
            var rows = ScreenReader.Rows(view);
            if (words.Length == 2)
            {
                if (rows != null)
                {
                    throw new CommandException(words[1] + " is a list: tap " + words[1] + " N");
                }
                view.PerformClick();
                return;
            }
            if (rows == null)
            {
                throw new CommandException(words[1] + " is not a list");
            }
            int index = rows.FindIndex(r => r.Key == words[2]);
            if (index < 0)
            {
                throw new CommandException(words[1] + " has no row " + words[2]);
            }
            if (words.Length > 3)
            {
                var child = ScreenReader.NamedViews(rows[index].Value).FirstOrDefault(p => p.Key == words[3] || p.Key == words[3] + "#1").Value
                    ?? throw new CommandException("row " + words[2] + " of " + words[1] + " has no visible view " + words[3]);
                Enabled(child, words[3]);
                child.PerformClick();
            }
            else if (view is AdapterView list)
            {
                list.TapRow(index);
            }
            else
            {
                rows[index].Value.PerformClick();
            }
        }

        void Back()
        {
            if (ActivityManager.Request != null)
            {
                ActivityManager.Answer(null);
                return;
            }
            var dialog = OpenDialog;
            if (dialog != null)
            {
                // Back on a dialog that cannot be cancelled is reported as an error here, whereas
                // Android simply ignores the back key for such a dialog.
                if (!dialog.Cancelable)
                {
                    throw new CommandException("the dialog cannot be cancelled");
                }
                dialog.Cancel();
                return;
            }
            var top = TopActivity ?? throw new CommandException("no activity is on screen");
            top.OnBackPressed();
        }

        // A Firebase message: title=/body= make its notification part, the other keys its data.
        // Words without "=" continue the previous value ("body=Hola a todos").
        void Push(IEnumerable<string> words)
        {
            var service = app.GetTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new CommandException("the app has no FirebaseMessagingService");
            var values = new List<KeyValuePair<string, string>>();
            foreach (var word in words)
            {
                int equals = word.IndexOf('=');
                if (equals > 0)
                {
                    values.Add(new KeyValuePair<string, string>(word.Substring(0, equals), word.Substring(equals + 1)));
                }
                else if (values.Count > 0)
                {
                    var last = values[values.Count - 1];
                    values[values.Count - 1] = new KeyValuePair<string, string>(last.Key, last.Value + " " + word);
                }
                else
                {
                    throw new CommandException("usage: push key=value ...");
                }
            }
            string title = values.LastOrDefault(p => p.Key == "title").Value;
            string body = values.LastOrDefault(p => p.Key == "body").Value;
            var data = new Dictionary<string, string>();
            foreach (var pair in values.Where(p => p.Key != "title" && p.Key != "body"))
            {
                data[pair.Key] = pair.Value;
            }
            // The message always reaches OnMessageReceived, even one with a notification part,
            // while Firebase puts such a message in the system tray without calling
            // OnMessageReceived when the app is in the background.
            var message = new RemoteMessage(title != null || body != null ? new RemoteMessage.Notification(title, body) : null, data);
            // Firebase delivers on a worker thread of its own.
            var worker = new Thread(() => Os.Guard(() => ((FirebaseMessagingService)Activator.CreateInstance(service)).OnMessageReceived(message)))
            {
                IsBackground = true,
                Name = "Firebase-MessagingService"
            };
            worker.Start();
            worker.Join(SettleLimit);
        }
    }
}
