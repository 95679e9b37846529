/*
 * Runs a tray icon that polls two XML files in a folder under the current user's profile every 15
 * seconds and acts on the entries due today. Entries from the reminders file are shown as a
 * balloon tip and a modal message box. A short-lived timer then reads them aloud through one
 * shared speech synthesizer. Entries from the tasks file start a program, optionally with
 * arguments. After firing, the handlers rewrite each entry's due day, due year and last-fired day,
 * so a repeating entry moves on and a one-off entry is removed. All timers tick on the thread that
 * Main hands to Application.Run, and a named mutex keeps a second copy from entering that message
 * loop.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml;
using System.Linq;
using System.IO;
using System.Speech;
using System.Speech.Synthesis;
using System.Diagnostics;
using System.ComponentModel;


namespace Reminder {
    /// <summary>
    /// Owns the tray icon and builds all of its timers in the constructor. The timers are
    /// constructor locals, reached only through the closures wired to them.
    /// </summary>
    public sealed class NotificationIcon {
        /// <summary>
        /// The tray icon stays hidden until Main makes it visible. A firing reminder also sets it
        /// visible before showing its balloon.
        /// </summary>
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Right-click menu attached to the icon. Its items come from InitializeMenu.
        /// </summary>
        private ContextMenu notificationMenu;
        /// <summary>
        /// Builds the icon and its menu, then creates and starts the reminders and tasks timers and
        /// configures the speak timer. Nothing ticks until Main starts the message loop, so the
        /// handlers never run while this setup is still in progress.
        /// </summary>
        public NotificationIcon() {
            notifyIcon = new NotifyIcon();
            // The menu is built once here, and that same instance is assigned to the icon below.
            notificationMenu = new System.Windows.Forms.ContextMenu(InitializeMenu());

            // Double-clicking the icon launches the external executable, as the first menu item
            // does.
            notifyIcon.DoubleClick +=new EventHandler(IconDoubleClick);

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationIcon));
            // Reads the "favicon" entry from the resources compiled for this type. The cast throws
            // if that entry holds something other than an icon.
            notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("favicon")));
            notifyIcon.ContextMenu = notificationMenu;

            // Title and text of the latest reminder to fire. Both locals are captured by two
            // closures: the reminder tick writes them, and the speak tick reads whatever was
            // written last.
            string GenTitle = "";
            string GenContent = "";

            // Created here so the reminder tick can start it. Its interval and tick handler are
            // set at the end of the constructor.
            System.Windows.Forms.Timer speak = new System.Windows.Forms.Timer();

            System.Windows.Forms.Timer disp = new System.Windows.Forms.Timer();
            // Polls the reminders file every 15 seconds, so an entry with a fixed hour and minute
            // is seen on up to four ticks within its minute.
            disp.Interval = 15000;
            disp.Tick += delegate {
                FileStream f = null;
                try
                {
                    // FileMode.Open throws when the file or its folder is missing. The empty catch
                    // then ends this tick quietly, and the next tick tries again.
                    f = new FileStream("C:\\Users\\" + System.Environment.UserName + "\\bell_temp_files\\data.xml", System.IO.FileMode.Open);

                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(f);
                    // Only the first element with this tag is used as the list of entries. If
                    // there is none, Item(0) returns null, the next line throws, and the tick ends
                    // in the empty catch.
                    XmlNodeList parentnode = xmldoc.GetElementsByTagName("Reminder");

                    XmlNodeList childrenlist = parentnode.Item(0).ChildNodes;

                    // Today's day of year (1 to 366) and year are read once, so every entry in
                    // this tick is judged against the same date.
                    int daynow = DateTime.Today.DayOfYear;
                    int yearnow = DateTime.Today.Year;

                    // Iterates over a copied list because entries are removed from the live
                    // ChildNodes collection inside the loop, which would disturb an enumeration
                    // over that collection.
                    foreach (XmlNode individual in childrenlist.Cast<XmlNode>().ToList())
                    {
                        // Entries are read by child position, not by element name, so the child
                        // order in the file must stay fixed: 0 title, 1 text, 2 due day, 4 repeat
                        // flag, 5 time rule, 7 due year, 8 day last fired. A non-numeric day or
                        // year makes Convert throw and ends the whole tick.
                        int day = Convert.ToInt32(individual.ChildNodes.Item(2).InnerText);
                        int year = Convert.ToInt32(individual.ChildNodes.Item(7).InnerText);
                        // The repeat flag is compared as text. Only exactly "True" or "False"
                        // selects a branch; any other value never fires, never moves on and is
                        // never removed.
                        string repeatornot = individual.ChildNodes.Item(4).InnerText;
                        string checkday = individual.ChildNodes.Item(8).InnerText;
                        string checkhm = individual.ChildNodes.Item(5).InnerText;
                    
                        
                        if (day != daynow)
                        {
                            if (repeatornot == "True")
                            {
                                // Repeating items are pulled forward to today's day number here,
                                // and a past year to this year.
                                // The local day still holds the old value, so the day == daynow
                                // test below fails on this tick. The item can fire from the next
                                // tick (15 s later), once the saved file has been reloaded.
                                individual.ChildNodes.Item(2).InnerText = Convert.ToString(daynow);   
                                individual.ChildNodes.Item(7).InnerText = Convert.ToString(Math.Max(year, yearnow));
                            }
                        }

                        // An entry fires only when both its stored day and its stored year equal
                        // today's.
                        if (day == daynow)
                        {
                            if (year == yearnow)
                            {
                                // An "Anytime" entry fires on the first tick of its day. Any other
                                // value switches to the hour and minute held in children 10 and
                                // 11.
                                if (checkhm == "Anytime")
                                {
                                    // Child 8 holds the day of year the entry last fired, so this
                                    // check stops a second firing on the same day. Only day
                                    // numbers are compared, so a stamp with today's number left
                                    // from an earlier year also blocks it.
                                    if (checkday != daynow.ToString())
                                    {
                                        if (repeatornot == "True")
                                        {
                                            // Child 9 filters repeating entries by weekday. It
                                            // must be "Everyday" or the English day name that
                                            // DayOfWeek.ToString returns, such as "Monday".
                                            if (individual.ChildNodes.Item(9).InnerText == "Everyday" || individual.ChildNodes.Item(9).InnerText == DateTime.Now.DayOfWeek.ToString())
                                            {
                                                // The title comes from child 0 and the text from
                                                // child 1. Both feed the balloon, the message box
                                                // and, through the shared locals, the speech.
                                                GenTitle = individual.ChildNodes.Item(0).InnerText;
                                                GenContent = individual.ChildNodes.Item(1).InnerText;
                                                // The speak timer is started before the message box.
                                                // The box is modal but still pumps messages, so the
                                                // speak tick can run about a second later while the
                                                // box is open.
                                                speak.Start();
                                                notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                                                notifyIcon.BalloonTipTitle = GenTitle;
                                                notifyIcon.BalloonTipText = GenContent;
                                                // A balloon tip is shown only for a visible icon.
                                                notifyIcon.Visible = true;
                                                notifyIcon.ShowBalloonTip(6000);
                                                // MessageBox.Show blocks this handler until the user
                                                // closes the box, so the stamp below and the file
                                                // save wait for that.
                                                MessageBox.Show(GenContent, GenTitle);

                                                // Records today as the day last fired. Both the
                                                // guard above and the second removal rule at the end
                                                // of the loop read this value.
                                                individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();

                                            }
                                        }
                                        else if (repeatornot == "False")
                                        {
                                            GenTitle = individual.ChildNodes.Item(0).InnerText;
                                            GenContent = individual.ChildNodes.Item(1).InnerText;
                                            speak.Start();
                                            notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                                            notifyIcon.BalloonTipTitle = GenTitle;
                                            notifyIcon.BalloonTipText = GenContent;
                                            notifyIcon.Visible = true;
                                            notifyIcon.ShowBalloonTip(6000);
                                            MessageBox.Show(GenContent, GenTitle);

                                            individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();
                                        }

                                        // Repeating entries move to the next day of year once the
                                        // fired-day check passes, even when the weekday filter
                                        // kept them silent. Trace: day 100 fires and is written as
                                        // 101. On the next tick 101 differs from today, so the
                                        // pull-forward above writes 100 back, and the day stamp
                                        // keeps the entry from firing again that day.
                                        if (repeatornot == "True")
                                        {
                                            // The year length comes from the current year, not the
                                            // stored one. Example: in a non-leap year day 365
                                            // gives 366 > 365, so the year goes up by one and the
                                            // day becomes 1; in a leap year 366 is kept.
                                            if (DateTime.IsLeapYear(DateTime.Now.Year))
                                            {
                                                if ((day + 1) > 366)
                                                {
                                                    individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);

                                                }
                                                else
                                                {
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                }
                                            }
                                            else
                                            {
                                                if ((day + 1) > 365)
                                                {
                                                    individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);
                                                }
                                                else
                                                {
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //checkhm not AnyTime
                                    double hournow = DateTime.Now.Hour;
                                    double minutenow = DateTime.Now.Minute;
                                    // The target hour and minute are parsed from children 10 and
                                    // 11 and compared exactly with the current hour (0 to 23) and
                                    // minute, so a value with a fraction never matches.
                                    double hourtocheck = Convert.ToDouble(individual.ChildNodes.Item(10).InnerText);
                                    double minutetocheck = Convert.ToDouble(individual.ChildNodes.Item(11).InnerText);
                                    if (hourtocheck == hournow)
                                    {
                                        if (minutetocheck == minutenow)
                                        {
                                            // Same guard as in the Anytime branch. With up to four
                                            // ticks in the matching minute, it limits the entry to
                                            // one firing that day.
                                            if (checkday != daynow.ToString())
                                            {
                                                if (repeatornot == "True")
                                                {
                                                    if (individual.ChildNodes.Item(9).InnerText == "Everyday" || individual.ChildNodes.Item(9).InnerText == DateTime.Now.DayOfWeek.ToString())
                                                    {
                                                        GenTitle = individual.ChildNodes.Item(0).InnerText;
                                                        GenContent =  individual.ChildNodes.Item(1).InnerText;
                                                        speak.Start();
                                                        notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                                                        notifyIcon.BalloonTipTitle = GenTitle;
                                                        notifyIcon.BalloonTipText = GenContent;
                                                        notifyIcon.Visible = true;
                                                        notifyIcon.ShowBalloonTip(6000);
                                                        MessageBox.Show(GenContent, GenTitle);

                                                        individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();
                                                    }
                                                }
                                                else if (repeatornot == "False")
                                                {
                                                    GenTitle = individual.ChildNodes.Item(0).InnerText;
                                                    GenContent = individual.ChildNodes.Item(1).InnerText;
                                                    speak.Start();
                                                    notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                                                    notifyIcon.BalloonTipTitle = GenTitle;
                                                    notifyIcon.BalloonTipText = GenContent;
                                                    notifyIcon.Visible = true;
                                                    notifyIcon.ShowBalloonTip(6000);
                                                    MessageBox.Show(GenContent, GenTitle);
                                                    individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();
                                                }

                                                // Advances the day as in the Anytime branch, with
                                                // the same rollover after day 365 or 366.
                                                if (repeatornot == "True")
                                                {
                                                    if (DateTime.IsLeapYear(DateTime.Now.Year))
                                                    {
                                                        if ((day + 1) > 366)
                                                        {
                                                            individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);

                                                        }
                                                        else
                                                        {
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if ((day + 1) > 365)
                                                        {
                                                            individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);
                                                        }
                                                        else
                                                        {
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        //------DELETE THE ITEM FROM THE LIST IF PASSED THEIR DATE AND the repeat state is equal to False -------//
                        if ((year < yearnow || (year == yearnow && day < daynow)) && repeatornot == "False")
                        {
                            // A one-off entry whose due date has passed is dropped. Example: due
                            // day 40 while today is day 41 of the same year, or any day of an
                            // earlier year.
                            parentnode.Item(0).RemoveChild(individual);
                        }

                        
                        //------DELETE THE ITEM FROM THE LIST IF THEY'VE EXCEEDED THE NUMBER OF TIMES THEY'RE SUPPOSED TO APPEAR AND the repeat state is equal to False -------//
                        if (repeatornot == "False" && checkday == daynow.ToString())
                        {
                            // This rule reads the day stamp as loaded at the start of the tick. A
                            // one-off entry that fired in this tick is therefore removed on the
                            // next tick, once the saved stamp has been read back.
                            parentnode.Item(0).RemoveChild(individual);
                            
                        }

                        // The stream still holds the file open, so it is closed before
                        // XmlDocument.Save writes to the same path.
                        f.Close();
                        // The whole document is written back after every entry, so changes made to
                        // earlier entries are already on disk if a later entry throws.
                        xmldoc.Save("C:\\Users\\" + System.Environment.UserName + "\\bell_temp_files\\data.xml");
                    }
                }
                catch(Exception) { }
                // An empty list or an item that throws never reaches the close in the loop.
                finally
                {
                    // Closing a stream that is already closed does nothing, so this runs correctly
                    // whether or not the loop closed it.
                    if (f != null)
                        f.Close();
                }

            };
            // The first tick comes about 15 seconds after Start, once the message loop in Main is
            // running to dispatch it.
            disp.Start();



        //TASKSXML
            System.Windows.Forms.Timer alert = new System.Windows.Forms.Timer();
            // Polls the tasks file on the same 15-second cycle. It follows the same date, repeat
            // and removal rules as the reminders timer, but launches a process instead of showing
            // a message.
            alert.Interval = 15000;
            alert.Tick += delegate
            {
                FileStream f = null;
                try
                {
                    // Same folder as the reminders file. A missing file ends the tick through the
                    // outer catch.
                    f = new FileStream("C:\\Users\\" + System.Environment.UserName + "\\bell_temp_files\\datatasks.xml", System.IO.FileMode.Open);

                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(f);
                    // Entries sit under the first "Tasks" element. A file without one throws on
                    // the next line.
                    XmlNodeList parentnode = xmldoc.GetElementsByTagName("Tasks");
                    XmlNodeList childrenlist = parentnode.Item(0).ChildNodes;

                    int daynow = DateTime.Today.DayOfYear;
                    int yearnow = DateTime.Today.Year;

                    foreach (XmlNode individual in childrenlist.Cast<XmlNode>().ToList())
                    {
                        // Task entries share positions 2, 4, 5, 7 and 8 with reminders. They keep
                        // the weekday filter in child 10, the hour and minute in children 12 and
                        // 13, and use child 9 for the program to start.
                        int day = Convert.ToInt32(individual.ChildNodes.Item(2).InnerText);
                        int year = Convert.ToInt32(individual.ChildNodes.Item(7).InnerText);
                        string repeatornot = individual.ChildNodes.Item(4).InnerText;
                        string checkday = individual.ChildNodes.Item(8).InnerText;
                        string checkhm = individual.ChildNodes.Item(5).InnerText;

                        // Same pull-forward of repeating entries as in the reminders tick. The
                        // local day keeps its old value, so such an entry can fire from the next
                        // tick.
                        if (day != daynow)
                        {
                            if (repeatornot == "True")
                            {
                                individual.ChildNodes.Item(2).InnerText = Convert.ToString(daynow);
                                individual.ChildNodes.Item(7).InnerText = Convert.ToString(Math.Max(year, yearnow));
                            }
                        }

                        if (day == daynow)
                        {
                            if (year == yearnow)
                            {
                                if (checkhm == "Anytime")
                                {
                                    if (checkday != daynow.ToString())
                                    {
                                        // The inner catch keeps a failed launch from ending the
                                        // tick, so the stamp and the day advance below still run
                                        // for this entry.
                                        try
                                        {
                                            // "NON" in child 9 means child 1 itself is started as
                                            // the file to open. Any other value is the program to
                                            // start, with child 1 passed as its argument string.
                                            if (individual.ChildNodes.Item(9).InnerText == "NON")
                                            {
                                                if (repeatornot == "True")
                                                {
                                                    if (individual.ChildNodes.Item(10).InnerText == "Everyday" || individual.ChildNodes.Item(10).InnerText == DateTime.Now.DayOfWeek.ToString())
                                                    {
                                                        Process pro = new Process();

                                                        pro.StartInfo.FileName = individual.ChildNodes.Item(1).InnerText;
                                                        // Process.Start throws if the file cannot be found
                                                        // or opened, and the inner catch absorbs it.
                                                        pro.Start();
                                                    }
                                                }
                                                else if (repeatornot == "False")
                                                {
                                                    Process pro = new Process();

                                                    pro.StartInfo.FileName = individual.ChildNodes.Item(1).InnerText;
                                                    pro.Start();
                                                }

                                            }
                                            else if (individual.ChildNodes.Item(9).InnerText != "NON")
                                            {
                                                if (repeatornot == "True")
                                                {

                                                    if (individual.ChildNodes.Item(10).InnerText == "Everyday" || individual.ChildNodes.Item(10).InnerText == DateTime.Now.DayOfWeek.ToString())
                                                    {
                                                        Process pro = new Process();

                                                        string filename = individual.ChildNodes.Item(9).InnerText;
                                                        string arg = individual.ChildNodes.Item(1).InnerText;

                                                        pro.StartInfo.FileName = filename;
                                                        pro.StartInfo.Arguments = arg;
                                                        pro.Start();
                                                    }
                                                }
                                                else if (repeatornot == "False")
                                                {
                                                    Process pro = new Process();
                                                    string filename = individual.ChildNodes.Item(9).InnerText;
                                                    string arg = individual.ChildNodes.Item(1).InnerText;

                                                    pro.StartInfo.FileName = filename;
                                                    pro.StartInfo.Arguments = arg;
                                                    pro.Start();
                                                }
                                            }
                                        }
                                        catch (Exception) { }   
                                        // The stamp is written after the launch attempt whatever
                                        // happened inside it. An entry skipped by the weekday
                                        // filter, or whose launch failed, still counts as done
                                        // today.
                                        individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();

                                        // Day advance, with the same year rollover as in the
                                        // reminders tick.
                                        if (repeatornot == "True")
                                        {
                                            if (DateTime.IsLeapYear(DateTime.Now.Year))
                                            {
                                                if ((day + 1) > 366)
                                                {
                                                    individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);

                                                }
                                                else
                                                {
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                }
                                            }
                                            else
                                            {
                                                if ((day + 1) > 365)
                                                {
                                                    individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);
                                                }
                                                else
                                                {
                                                    individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //checkhm not AnyTime
                                    double hournow = DateTime.Now.Hour;
                                    double minutenow = DateTime.Now.Minute;
                                    // Hour and minute for timed tasks come from children 12 and
                                    // 13. They must equal the current hour and minute exactly.
                                    double hourtocheck = Convert.ToDouble(individual.ChildNodes.Item(12).InnerText);
                                    double minutetocheck = Convert.ToDouble(individual.ChildNodes.Item(13).InnerText);
                                    if (hourtocheck == hournow)
                                    {
                                        if (minutetocheck == minutenow)
                                        {
                                            if (checkday != daynow.ToString())
                                            {
                                                if (individual.ChildNodes.Item(9).InnerText == "NON")
                                                {
                                                    if (repeatornot == "True")
                                                    {
                                                        if (individual.ChildNodes.Item(10).InnerText == "Everyday" || individual.ChildNodes.Item(10).InnerText == DateTime.Now.DayOfWeek.ToString())
                                                        {
                                                            // This branch has no inner catch. A failed launch
                                                            // skips the stamp and goes to the outer catch, which
                                                            // also skips saving this entry, so the next tick in
                                                            // the same minute tries again.
                                                            Process pro = new Process();

                                                            pro.StartInfo.FileName = individual.ChildNodes.Item(1).InnerText;
                                                            pro.Start();
                                                            // Here the stamp is written only after a successful
                                                            // launch, unlike in the Anytime branch.
                                                            individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();
                                                        }
                                                    }
                                                    else if (repeatornot == "False")
                                                    {
                                                        Process pro = new Process();

                                                        pro.StartInfo.FileName = individual.ChildNodes.Item(1).InnerText;
                                                        pro.Start();
                                                        individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();
                                                    }
                                                }
                                                else if (individual.ChildNodes.Item(9).InnerText != "NON")
                                                {
                                                    if (repeatornot == "True")
                                                    {

                                                        if (individual.ChildNodes.Item(10).InnerText == "Everyday" || individual.ChildNodes.Item(10).InnerText == DateTime.Now.DayOfWeek.ToString())
                                                        {
                                                            Process pro = new Process();

                                                            string filename = individual.ChildNodes.Item(9).InnerText;
                                                            string arg = individual.ChildNodes.Item(1).InnerText;

                                                            pro.StartInfo.FileName = filename;
                                                            pro.StartInfo.Arguments = arg;
                                                            pro.Start();
                                                            individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();
                                                        }
                                                    }
                                                    else if (repeatornot == "False")
                                                    {
                                                        Process pro = new Process();
                                                        string filename = individual.ChildNodes.Item(9).InnerText;
                                                        string arg = individual.ChildNodes.Item(1).InnerText;

                                                        pro.StartInfo.FileName = filename;
                                                        pro.StartInfo.Arguments = arg;
                                                        pro.Start();
                                                        individual.ChildNodes.Item(8).InnerText = DateTime.Today.DayOfYear.ToString();
                                                    }
                                                }

                                                // Advances once the fired-day check has passed,
                                                // whether or not the weekday filter matched.
                                                if (repeatornot == "True")
                                                {
                                                    if (DateTime.IsLeapYear(DateTime.Now.Year))
                                                    {
                                                        if ((day + 1) > 366)
                                                        {
                                                            individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);

                                                        }
                                                        else
                                                        {
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if ((day + 1) > 365)
                                                        {
                                                            individual.ChildNodes.Item(7).InnerText = Convert.ToString(year + 1);
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(1);
                                                        }
                                                        else
                                                        {
                                                            individual.ChildNodes.Item(2).InnerText = Convert.ToString(day + 1);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        //------DELETE THE ITEM FROM THE LIST IF PASSED THEIR DATE AND the repeat state is equal to False -------//
                        if ((year < yearnow || (year == yearnow && day < daynow)) && repeatornot == "False")
                        {
                            
                            // One-off tasks past their due date are dropped, as in the reminders
                            // tick.
                            parentnode.Item(0).RemoveChild(individual);
                        }
                        //------DELETE THE ITEM FROM THE LIST IF THEY'VE EXCEEDED THE NUMBER OF TIMES THEY'RE SUPPOSED TO APPEAR AND the repeat state is equal to False -------//
                        if (repeatornot == "False" && checkday == daynow.ToString())
                        {
                            // Uses the stamp read at the start of the tick, so a one-off task
                            // launched now is removed on the next tick.
                            parentnode.Item(0).RemoveChild(individual);

                        }

                        f.Close();
                        // Written back after each entry, like the reminders file.
                        xmldoc.Save("C:\\Users\\" + System.Environment.UserName + "\\bell_temp_files\\datatasks.xml");
                    }
                }catch(Exception) { }
                finally
                {
                    if (f != null)
                        f.Close();
                }

            };
            // Its ticks run on the message-loop thread like the reminders timer, so the two
            // handlers never run on separate threads.
            alert.Start();


            //END TASKSXML

            speak.Interval = 1000;
            // This is a one-shot timer. It is started by a firing reminder and stops itself after
            // one tick. SpeakAsync queues its prompts, so the title is read before the content. One
            // synthesizer serves every firing.
            SpeechSynthesizer s = new SpeechSynthesizer();
            // Reads the shared title and text when it ticks, not when it was started. If another
            // reminder wrote them in between, that reminder's words are spoken.
            speak.Tick += delegate
            {
                s.SpeakAsync(GenTitle);
                s.SpeakAsync(GenContent);
                speak.Stop();
            };
        }
        /// <summary>
        /// Builds the two menu items in display order, each wired to its click handler.
        /// </summary>
        private MenuItem[] InitializeMenu() {
            MenuItem[] menu = new MenuItem[] {
                new MenuItem("Open Bell", menuOpenBellClick),
                new MenuItem("Exit", menuExitClick)
            };
            return menu;
        }

        /// <summary>
        /// The Windows Forms timers and the tray icon both need a single-threaded apartment thread
        /// with a message loop. Application.Run supplies that loop on this thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args) {

            // These calls come before the icon and its menu are built.
            // SetCompatibleTextRenderingDefault throws if the application has already created a
            // window.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The constructor starts the timers before the single-instance check, but their ticks
            // need the message loop, which only the first instance runs.
            NotificationIcon notificationIcon = new NotificationIcon();
            bool mutexCreated;
            // Creates or opens a named mutex. mutexCreated is true only when no mutex by this name
            // existed yet, and in that case this process owns it for the whole using block.
            using (Mutex mutex = new Mutex(true, "Bell-Assistant-App", out mutexCreated)) {
                // A second copy finds the name taken, skips the loop and returns from Main.
                if (mutexCreated) {
                    notificationIcon.notifyIcon.Visible = true;
                    // Runs the message loop with no main form. It returns only after
                    // Application.Exit, which the Exit menu item calls.
                    Application.Run();
                    // Disposing the icon removes it from the tray once the loop has ended.
                    notificationIcon.notifyIcon.Dispose();
                }
  
                
            }

            

            
        }

       
        /// <summary>
        /// The assistant is launched from a fixed path. A missing file is ignored, and the timer
        /// still stops.
        /// </summary>
        private void menuOpenBellClick(object sender, EventArgs e) {

            // A one-second timer delays the launch and stops itself after its first tick, so each
            // click starts the executable at most once.
            System.Windows.Forms.Timer disp = new System.Windows.Forms.Timer();
            disp.Interval = 1000;
            // Each click creates its own timer, so several quick clicks each lead to a separate
            // launch.
            disp.Tick += delegate
            {
                try
                {
                    System.Diagnostics.Process.Start("C:/Spec_Bell_Assistant/Bell.exe");
                }
                catch (Exception) { }

                disp.Stop();

            };
            disp.Start();
         

        }

        private void menuExitClick(object sender, EventArgs e) {
            const string message = "Exiting would prevent bell from performing sheduled tasks and reminders. Proceed with exit ? ";
            const string caption = "Are you Sure ?";
            // Any answer other than Yes leaves the application and its timers running.
            var result = System.Windows.Forms.MessageBox.Show(message, caption,
                                         MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                // Ends the message loop, so Application.Run in Main returns and the icon is
                // disposed.
                Application.Exit();
            }
            
        }
          /// <summary>
          /// Same delayed one-shot launch as the first menu item, with a new timer per double-click
          /// and the same fixed path. A failed start is dropped without a message.
          /// </summary>
          private void IconDoubleClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer disp = new System.Windows.Forms.Timer();
            disp.Interval = 1000;
            disp.Tick += delegate
            {
                try
                {
                    System.Diagnostics.Process.Start("C:/Spec_Bell_Assistant/Bell.exe");
                }
                catch (Exception) { }

                disp.Stop();

            };
            disp.Start();

        }
    }
}
