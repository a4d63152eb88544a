using System;
using System.Collections.Generic;
using Xunit;

namespace DepartureBoard.Tests
{
    public class TimetableTests
    {
        // Services are added from 21:00, so the first is due at 21:03 and, in these tests, the
        // next one at least four minutes later.
        static readonly DateTime Start = new DateTime(2026, 12, 13, 21, 0, 30);
        static readonly DateTime FirstDue = new DateTime(2026, 12, 13, 21, 3, 0);

        /// <summary>
        /// Every whole-number draw takes its largest value and each NextDouble the next of those
        /// given, then 0.3: a service added on time, and an event that delays one (a stand
        /// change would redraw the same stand for ever).
        /// </summary>
        class FixedRandom : Random
        {
            readonly Queue<double> doubles;
            public FixedRandom(params double[] doubles) { this.doubles = new Queue<double>(doubles); }
            public override int Next(int maxValue) { return maxValue - 1; }
            public override int Next(int minValue, int maxValue) { return maxValue - 1; }
            public override double NextDouble() { return doubles.Count > 0 ? doubles.Dequeue() : 0.3; }
        }

        static string Status(Timetable t, DateTime now, int row, bool use24Hour = true)
        {
            string line = t.RowTexts(now, 4, use24Hour)[row];
            int[] widths = t.ColumnWidths;
            return line.Substring(line.Length - widths[widths.Length - 1]).Trim();
        }

        [Fact]
        public void AirportServiceCountsDownToClosedAndIsDroppedOnceGone()
        {
            Timetable t = new Timetable(BoardStyle.Airport, new FixedRandom());
            t.Update(Start, 4);
            Assert.Equal("ON TIME", Status(t, FirstDue.AddMinutes(-30), 0));
            Assert.Equal("GO TO GATE", Status(t, FirstDue.AddMinutes(-15), 0));
            Assert.Equal("BOARDING", Status(t, FirstDue.AddMinutes(-10), 0));
            Assert.Equal("FINAL CALL", Status(t, FirstDue.AddMinutes(-3), 0));
            Assert.Equal("CLOSED", Status(t, FirstDue.AddSeconds(-30), 0));

            t.Update(FirstDue, 4);
            Assert.StartsWith("21:10", t.RowTexts(FirstDue, 4, true)[0]);
        }

        [Fact]
        public void RailwayDelayIsAnnouncedThenShownAsTheExpectedTime()
        {
            // The first service is delayed 30 minutes, announced four minutes on; the next is on time.
            Timetable t = new Timetable(BoardStyle.Railway, new FixedRandom(0.1, 0.9));
            t.Update(Start, 4);
            Assert.Equal("DELAYED", Status(t, Start, 0));
            Assert.Equal("ON TIME", Status(t, Start, 1));
            Assert.Equal("EXP 21:33", Status(t, Start.AddMinutes(5), 0));
            Assert.Equal("EXP 9:33", Status(t, Start.AddMinutes(5), 0, false));
            Assert.Equal("DEPARTING", Status(t, FirstDue.AddMinutes(29.5), 0));
        }

        [Fact]
        public void CancelledServiceStaysTwoMinutesPastItsTime()
        {
            Timetable t = new Timetable(BoardStyle.Railway, new FixedRandom(0.01));
            t.Update(Start, 4);
            t.Update(FirstDue.AddMinutes(1), 4);
            Assert.Equal("CANCELLED", Status(t, FirstDue.AddMinutes(1), 0));
            t.Update(FirstDue.AddMinutes(2), 4);
            Assert.StartsWith("21:08", t.RowTexts(FirstDue.AddMinutes(2), 4, true)[0]);
        }

        [Theory]
        [InlineData(21, 5, true, "21:05")]
        [InlineData(21, 5, false, " 9:05")]
        [InlineData(0, 5, false, "12:05")]
        public void TimesReadIn24Or12Hours(int hour, int minute, bool use24Hour, string expected)
        {
            Assert.Equal(expected, Timetable.Time(new DateTime(2026, 12, 13, hour, minute, 0), use24Hour));
        }
    }
}
