/*
 * Checks that Main keeps its loop running and that a second Main, started on another STA thread
 * while the first holds its mutex, returns within 10 s.
 */
using System;
using System.Threading;
using Xunit;

namespace Reminder.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainRunsItsLoopAndASecondStartReturnsAtOnce()
        {
            Tray.NewWorkingDirectory();
            bool secondReturned = false;
            bool ranOn = false;
            int polls = 0;
            bool endedByItself = Tray.Run(Tray.Main, () =>
            {
                if (++polls == 1)
                {
                    // The first Main holds the mutex "Bell-Assistant-App" while its loop runs.
                    var second = new Thread(Tray.Main);
                    second.SetApartmentState(ApartmentState.STA);
                    second.Start();
                    // Join blocks the poll, and with it the first loop, until the second Main
                    // returns or 10 s pass.
                    secondReturned = second.Join(TimeSpan.FromSeconds(10));
                }
                // More than five polls, about a second at 200 ms each, show the first loop still
                // running after the second start.
                ranOn = polls > 5;
                return ranOn;
            }, 30);
            Assert.True(secondReturned, "a second start did not return at once");
            Assert.True(ranOn, "the loop did not keep running");
            // False means the test ended the loop, not the program itself.
            Assert.False(endedByItself);
        }
    }
}
