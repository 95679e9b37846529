/*
 * Tests the tray icon's context menu by running a real NotificationIcon on Tray's shared STA
 * thread and driving it from the poll callback. Item finds a top-level menu entry through the
 * private field notificationMenu. RunIcon builds the icon inside the loop's body and hands it to
 * start at the first poll, so both tests act on the live icon. The Bell test clicks "Open Bell"
 * before the program folder exists, then installs it and expects two log lines. The Exit test
 * answers the confirmation box with No and then Yes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Reminder.Tests
{
    public class MenuTests
    {
        static MenuItem Item(NotificationIcon icon, string text)
        {
            // Only top-level entries are searched; a missing text returns null, so the caller's
            // PerformClick throws and Tray.Run reports that as the test's failure.
            foreach (MenuItem item in ((ContextMenu)Tray.Private(icon, "notificationMenu")).MenuItems)
                if (item.Text == text)
                    return item;
            return null;
        }

        // Runs the real NotificationIcon under the loop as Main does; start gets it at the first poll.
        static bool RunIcon(Action<NotificationIcon> start, Func<bool> step, int seconds)
        {
            // The poll timer only ticks once Application.Run dispatches messages, and the body has
            // set icon by then, so start never receives null.
            NotificationIcon icon = null;
            int polls = 0;
            return Tray.Run(() =>
            {
                icon = new NotificationIcon();
                Application.Run();
            }, () =>
            {
                if (++polls == 1)
                    start(icon);
                return step();
            }, seconds);
        }

        [Fact]
        public void OpenBellAndDoubleClickStartTheAssistant()
        {
            Tray.NewWorkingDirectory();
            const string log = "/Spec_Bell_Assistant/Bell.log";
            // Climbs five directories from the test output folder to the repository's stubs
            // folder, so it depends on the build output's depth.
            string standIn = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Bell.exe"));
            // Removes any earlier copy so that the first click finds the program not installed.
            Tray.Shell("rm -rf /Spec_Bell_Assistant");
            try
            {
                NotificationIcon clicked = null;
                var watch = System.Diagnostics.Stopwatch.StartNew();
                RunIcon(icon =>
                {
                    clicked = icon;
                    // Not installed yet: the failed start must leave the tray running.
                    Item(icon, "Open Bell").PerformClick();
                }, () =>
                {
                    // Runs once: after the copy the folder exists, so later polls skip it. The 3 s
                    // wait gives the failed first click time to run its course.
                    if (!Directory.Exists("/Spec_Bell_Assistant") && watch.Elapsed.TotalSeconds > 3)
                    {
                        Tray.Shell("mkdir -p /Spec_Bell_Assistant && cp " + standIn + " /Spec_Bell_Assistant/");
                        Item(clicked, "Open Bell").PerformClick();
                    }
                    // Setting clicked to null below makes the double-click happen only once, after
                    // the second menu click has written its single line.
                    if (File.Exists(log) && File.ReadAllLines(log).Length == 1 && clicked != null)
                    {
                        typeof(NotificationIcon).GetMethod("IconDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(clicked, new object[] { null, EventArgs.Empty });
                        clicked = null;
                    }
                    // Failing this for 25 s ends the run by time, and the asserts below then fail,
                    // or ReadAllLines throws if the log never appeared.
                    return File.Exists(log) && File.ReadAllLines(log).Length == 2;
                }, 25);

                string[] lines = File.ReadAllLines(log);
                Assert.Equal(2, lines.Length);
                Assert.All(lines, l => Assert.StartsWith("Bell started ", l));
            }
            finally
            {
                // Runs even when the asserts fail, so the next run starts without the folder.
                Tray.Shell("rm -rf /Spec_Bell_Assistant");
            }
        }

        [Fact]
        public void ExitAsksAndOnlyYesEndsTheLoop()
        {
            Tray.NewWorkingDirectory();
            // A reminder due at the first tick shows that the timers still run after No.
            Tray.Write("data.xml", "Reminder",
                Tray.Item("Tea", "Drink tea", Tray.Today, "", "False", "Anytime", "", Tray.Year, 0, "Everyday", 0, 0));
            NotificationIcon target = null;
            // Steps: 0 click Exit, 1 answer No, 2 close the Tea box, 3 click Exit again, 4 answer
            // Yes; it ends at 5.
            int state = 0;
            bool endedByItself = RunIcon(icon => { target = icon; }, () =>
            {
                var boxes = Tray.Boxes();
                if (state == 0 || state == 3)
                {
                    state++;
                    // The click is deferred through Later so its modal box opens in a handler of
                    // its own, and polling goes on inside that box's loop.
                    Tray.Later(100, () => Item(target, "Exit").PerformClick());
                }
                else if ((state == 1 || state == 4) && boxes.Count == 1 && boxes[0].Text == "Are you Sure ?")
                {
                    Tray.Click(boxes[0], state == 1 ? "No" : "Yes");
                    state++;
                }
                else if (state == 2 && boxes.Count == 1 && boxes[0].Text == "Tea")
                {
                    boxes[0].Close();
                    state++;
                }
                // Step never ends the run, so only the program exiting after Yes, or the 40 s
                // limit, stops the loop.
                return false;
            }, 40);

            Assert.Equal(5, state);
            Assert.True(endedByItself, "Yes did not end the loop");
        }
    }
}
