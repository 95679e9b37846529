using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

// The tests share the process's working directory (where the data files live) and Windows Forms.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Reminder.Tests
{
    // Runs the tray program's own code on an STA thread under the Windows Forms loop, in a fresh
    // working directory that holds the data files under the literal names the program opens.
    static class Tray
    {
        public static readonly int Today = DateTime.Today.DayOfYear;
        public static readonly int Year = DateTime.Today.Year;

        public static string NewWorkingDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "reminder-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            return dir;
        }

        public static string DataFile(string name)
        {
            return "C:\\Users\\" + Environment.UserName + "\\bell_temp_files\\" + name;
        }

        // One item of a data file, its fields in the given order (shared/PROJECT.md).
        public static string Item(params object[] fields)
        {
            return "<Item>" + string.Concat(fields.Select(f => "<F>" + f + "</F>")) + "</Item>";
        }

        public static void Write(string name, string element, params string[] items)
        {
            File.WriteAllText(DataFile(name), "<Data><" + element + ">" + string.Concat(items) + "</" + element + "></Data>");
        }

        // The items of a data file as they are saved now, each as its list of fields.
        public static List<string[]> Read(string name, string element)
        {
            var doc = new XmlDocument();
            doc.Load(DataFile(name));
            return doc.GetElementsByTagName(element).Item(0).ChildNodes.Cast<XmlNode>()
                .Select(i => i.ChildNodes.Cast<XmlNode>().Select(f => f.InnerText).ToArray()).ToList();
        }

        public static void Shell(string command)
        {
            Process.Start("/bin/sh", "-c \"" + command + "\"").WaitForExit();
        }

        public static object Private(object owner, string field)
        {
            return owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        // A one-shot Windows Forms timer on the calling thread, so that a click that opens a modal
        // box runs in a handler of its own.
        public static void Later(int milliseconds, Action action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = milliseconds };
            timer.Tick += delegate { timer.Stop(); action(); };
            timer.Start();
        }

        // The open message boxes (under Mono each is an open form of type MessageBoxForm).
        public static List<Form> Boxes()
        {
            return Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList();
        }

        // A message box's text (its caption is the form's Text).
        public static string BoxText(Form box)
        {
            return (string)Private(box, "msgbox_text");
        }

        public static void Click(Form box, string button)
        {
            box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
        }

        // Mono runs Windows Forms on one thread of a process (a loop on a second thread never
        // ticks), so every run takes turns on this one STA thread.
        static readonly BlockingCollection<Action> work = StartUiThread();

        static BlockingCollection<Action> StartUiThread()
        {
            var actions = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (Action action in actions.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return actions;
        }

        // Runs body (which runs the Windows Forms loop) on the STA thread with a timer that calls
        // step every 200 ms on that thread, also inside a message box's modal loop. When step
        // returns true or the time is up the loop is ended. Returns true when the loop ended by
        // itself, false when step or the time ended it; step's exceptions are thrown here.
        public static bool Run(Action body, Func<bool> step, int seconds)
        {
            Exception error = null;
            bool endedByTest = false;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try
                {
                    var watch = Stopwatch.StartNew();
                    var poll = new System.Windows.Forms.Timer { Interval = 200 };
                    poll.Tick += delegate
                    {
                        try
                        {
                            endedByTest = step() || watch.Elapsed.TotalSeconds > seconds;
                        }
                        catch (Exception e)
                        {
                            error = e;
                            endedByTest = true;
                        }
                        if (endedByTest)
                        {
                            poll.Stop();
                            Application.Exit();
                        }
                    };
                    poll.Start();
                    body();
                }
                catch (Exception e)
                {
                    error = error ?? e;
                }
                try
                {
                    StopTimers();
                    // Main leaves its mutex owned by its thread until that thread ends; this one
                    // goes on to the next run.
                    Mutex mutex;
                    if (Mutex.TryOpenExisting("Bell-Assistant-App", out mutex))
                        using (mutex)
                            mutex.ReleaseMutex();
                }
                catch (Exception e)
                {
                    error = error ?? e;
                }
                done.Set();
            });
            Assert.True(done.Wait(TimeSpan.FromSeconds(seconds + 30)), "the Windows Forms loop did not end");
            if (error != null)
                throw new Exception("failed on the tray thread", error);
            return !endedByTest;
        }

        // The timers that a run's NotificationIcon started would tick on in the next run on this
        // thread: stop every Windows Forms timer that Mono's X11 driver holds for it, and those
        // started on a thread without a loop (a second Main), which it hands to the next loop.
        static void StopTimers()
        {
            Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            var queue = ((Hashtable)x11.GetField("MessageQueues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))[Thread.CurrentThread];
            var timers = (ArrayList)queue.GetType().GetField("timer_list", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(queue);
            var unattached = (ArrayList)x11.GetField("unattached_timer_list", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            foreach (System.Windows.Forms.Timer timer in timers.ToArray().Concat(unattached.ToArray()))
                timer.Stop();
        }

        public static void Main()
        {
            NotificationIcon.Main(new string[0]);
        }
    }
}
