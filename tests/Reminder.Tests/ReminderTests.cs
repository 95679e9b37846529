/*
 * Runs the program's own Main against a data.xml of five reminders and checks which ones fire, in
 * what order, what is spoken and how the file changes. The SpeechSynthesizer used here writes each
 * spoken text as a line to standard output, so that output is captured in a StringWriter. Each
 * poll records every newly opened message box and closes it 2 s later. The run ends once no box is
 * open and Tea is gone from the file. The second test writes an empty list first and checks that a
 * reminder added later still fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Reminder.Tests
{
    public class ReminderTests
    {
        [Fact]
        public void DueRemindersAreShownSpokenRecordedAndMovedOn()
        {
            Tray.NewWorkingDirectory();
            // The timed item must fire on the first tick, 15 s on, within the same minute.
            if (DateTime.Now.Second > 35)
                Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            DateTime now = DateTime.Now;
            // Tomorrow's weekday never matches today, so Weekly must stay unfired.
            string otherDay = now.AddDays(1).DayOfWeek.ToString();
            Tray.Write("data.xml", "Reminder",
                Tray.Item("Timed", "Stand up", Tray.Today, "", "True", "Timed", "", Tray.Year, 0, "Everyday", now.Hour, now.Minute),
                Tray.Item("Weekly", "Not today", Tray.Today, "", "True", "Anytime", "", Tray.Year, 0, otherDay, 0, 0),
                // A repeating item last moved on in a past year is brought to today and fires.
                Tray.Item("Yearly", "Stretch", Tray.Today - 1, "", "True", "Anytime", "", Tray.Year - 1, 0, "Everyday", 0, 0),
                Tray.Item("Tea", "Drink tea", Tray.Today, "", "False", "Anytime", "", Tray.Year, 0, "Everyday", 0, 0),
                Tray.Item("Past", "Long gone", Tray.Today, "", "False", "Anytime", "", Tray.Year - 1, 0, "Everyday", 0, 0));

            var shown = new List<string>();
            // A snapshot of the first item, Timed, taken when the Tea box first appears, which
            // shows what was saved once Timed had fired.
            string[] timedWhenTeaShown = null;
            // Keyed by the box object, so each box is recorded once and closed 2 s after it was
            // first seen.
            var seen = new Dictionary<object, DateTime>();
            TextWriter console = Console.Out;
            var spoken = new StringWriter();
            // Captured from here on, so only the speech of this run is compared.
            Console.SetOut(spoken);
            try
            {
                Tray.Run(Tray.Main, () =>
                {
                    foreach (var box in Tray.Boxes())
                    {
                        if (!seen.ContainsKey(box))
                        {
                            seen[box] = DateTime.Now;
                            shown.Add(box.Text + "|" + Tray.BoxText(box));
                            if (box.Text == "Tea")
                                timedWhenTeaShown = Tray.Read("data.xml", "Reminder")[0];
                        }
                        // Answered once the speech has had its second.
                        else if (DateTime.Now - seen[box] > TimeSpan.FromSeconds(2))
                            box.Close();
                    }
                    // The file is read on every poll. Requiring Tea's removal keeps the run going
                    // until the shown one-off has been deleted.
                    return Tray.Boxes().Count == 0 && Tray.Read("data.xml", "Reminder").All(i => i[0] != "Tea");
                }, 90);
            }
            finally
            {
                // Restored even when the run fails, so later tests write to the real console.
                Console.SetOut(console);
            }

            // Boxes are listed as caption|text, in the order they appeared.
            Assert.Equal(new[] { "Timed|Stand up", "Tea|Drink tea", "Yearly|Stretch" }, shown);
            // Each fired reminder speaks its caption and then its text, one line each.
            Assert.Equal(new[] { "Timed", "Stand up", "Tea", "Drink tea", "Yearly", "Stretch" },
                spoken.ToString().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
            // The repeating item was recorded and moved to the next day when it fired.
            Assert.Equal(Tray.Today.ToString(), timedWhenTeaShown[8]);
            // Field 2 is expected to move to tomorrow's day of the year; on 31 December
            // AddDays(1).DayOfYear gives 1.
            Assert.Equal(DateTime.Today.AddDays(1).DayOfYear.ToString(), timedWhenTeaShown[2]);
            // Tea was shown and then removed; the past one-off was removed unshown; the item of
            // another weekday stays, not fired.
            var left = Tray.Read("data.xml", "Reminder");
            Assert.Equal(new[] { "Timed", "Weekly", "Yearly" }, left.Select(i => i[0]));
            // Weekly's field 8 stays "0" because it never fired.
            Assert.Equal("0", left[1][8]);
        }

        [Fact]
        public void AnEmptyListLeavesTheFileFreeForLaterTicks()
        {
            Tray.NewWorkingDirectory();
            // Only the empty Reminder element, with no items.
            Tray.Write("data.xml", "Reminder");
            var watch = System.Diagnostics.Stopwatch.StartNew();
            bool written = false;
            Func<bool> recorded = () => written && Tray.Read("data.xml", "Reminder").Any(i => i[8] == Tray.Today.ToString());
            Tray.Run(Tray.Main, () =>
            {
                // The write comes after 17 s, so at least one tick has already read the empty
                // list.
                if (!written && watch.Elapsed.TotalSeconds > 17)
                {
                    Tray.Write("data.xml", "Reminder",
                        Tray.Item("Tea", "Drink tea", Tray.Today, "", "False", "Anytime", "", Tray.Year, 0, "Everyday", 0, 0));
                    written = true;
                }
                foreach (var box in Tray.Boxes())
                    box.Close();
                return recorded();
            }, 40);
            // Success means field 8 reached today's day of the year, which the program records
            // when Tea fires.
            Assert.True(recorded(), "the reminder written after an empty list was not shown");
        }
    }
}
