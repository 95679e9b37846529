/*
 * Checks that due tasks in datatasks.xml are started once the file gets items. A shell script that
 * touches task-ran is written first. After 17 s two tasks are written: one that runs the script
 * with field 9 "NON", and one with field 9 "touch" and field 1 "arg-made". The run ends when every
 * task's field 8 holds today's day of the year, and then waits for both files to appear.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Reminder.Tests
{
    public class TaskTests
    {
        [Fact]
        public void DueTasksStartOnceTheirFileAppears()
        {
            string dir = Tray.NewWorkingDirectory();
            string script = Path.Combine(dir, "task.sh");
            // touch uses a relative path, so task-ran appears in the working directory of the
            // started process.
            File.WriteAllText(script, "#!/bin/sh\ntouch task-ran\n");
            Tray.Shell("chmod +x " + script);
            // The first tick finds no reminders file and an empty task list; the program keeps
            // running and the task file stays free to be written.
            Tray.Write("datatasks.xml", "Tasks");
            var watch = Stopwatch.StartNew();
            bool written = false;

            Tray.Run(Tray.Main, () =>
            {
                // 17 s lets the first tick read the empty list before the items exist.
                if (!written && watch.Elapsed.TotalSeconds > 17)
                {
                    Tray.Write("datatasks.xml", "Tasks",
                        Tray.Item("Script", script, Tray.Today, "", "False", "Anytime", "", Tray.Year, 0, "NON", "Everyday", "", 0, 0),
                        Tray.Item("Touch", "arg-made", Tray.Today, "", "False", "Anytime", "", Tray.Year, 0, "touch", "Everyday", "", 0, 0));
                    written = true;
                }
                // The run also ends after 60 s, and the asserts below then report what was not
                // recorded.
                return written && Tray.Read("datatasks.xml", "Tasks").All(i => i[8] == Tray.Today.ToString());
            }, 60);

            Assert.True(written);
            Assert.All(Tray.Read("datatasks.xml", "Tasks"), i => Assert.Equal(Tray.Today.ToString(), i[8]));
            // The started processes may finish after field 8 is saved, so each file is waited for.
            Assert.True(SpinUntil(() => File.Exists("task-ran")), "field 1 was not started on its own");
            Assert.True(SpinUntil(() => File.Exists("arg-made")), "field 9 was not started with field 1");
        }

        /// <summary>
        /// Polls the condition for up to 5 s and returns whether it became true.
        /// </summary>
        static bool SpinUntil(Func<bool> condition)
        {
            return System.Threading.SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(5));
        }
    }
}
