/*
 * Simulates a rolling list of departures for a railway-style or airport-style board and renders it
 * as fixed-width text rows. Update drops services whose LeavesAt has passed, tops the list up to
 * rows + 4 services, each scheduled after the last, and at random intervals scaled by Activity
 * delays, moves, brings forward or cancels one shown service. RowTexts only reads the list that
 * Update has filled; before any Update every row comes out blank. Each service's cells are cut or
 * padded to ColumnWidths, and Status picks the last cell from cancellation, delay announcement and
 * minutes left. All randomness comes from the Random passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DepartureBoard
{
    internal class Departure
    {
        public DateTime Scheduled;
        /// <summary>
        /// Scheduled shifted by Delay minutes; for example, 09:48 with a Delay of 7 gives 09:55.
        /// </summary>
        public DateTime Expected
        {
            get { return Scheduled.AddMinutes(Delay); }
        }
        public int Delay;
        /// <summary>
        /// Before this moment a positive delay shows only as "DELAYED". From this moment on, the
        /// expected time is shown instead.
        /// </summary>
        public DateTime DelayKnownAt;
        /// <summary>
        /// Update removes a service once now reaches this time. A cancelled service therefore
        /// lingers two minutes past its scheduled time, and any other service stays until its
        /// delayed time.
        /// </summary>
        public DateTime LeavesAt
        {
            get { return Cancelled ? Scheduled.AddMinutes(2) : Expected; }
        }
        public bool Cancelled;
        public string Destination;
        public string Code;
        public string Stand;
    }

    internal enum Activity { Calm, Normal, Busy }
    internal enum BoardStyle { Railway, Airport }

    internal class Timetable
    {
        public readonly BoardStyle Style;
        public Activity Activity = Activity.Normal;

        static readonly string[] Stations = new string[]
        {
            "LONDON EUSTON", "LONDON KINGS X", "PADDINGTON", "MANCHESTER PICC", "BIRMINGHAM",
            "EDINBURGH", "GLASGOW CENTRAL", "YORK", "LEEDS", "BRISTOL T MEADS",
            "CARDIFF CENTRAL", "LIVERPOOL", "NEWCASTLE", "SHEFFIELD", "NOTTINGHAM",
            "BRIGHTON", "OXFORD", "CAMBRIDGE", "NORWICH", "EXETER ST DAVIDS",
            "PLYMOUTH", "PENZANCE", "ABERDEEN", "INVERNESS", "CHESTER",
            "HOLYHEAD", "SWANSEA", "READING", "SOUTHAMPTON", "BOURNEMOUTH",
            "LEICESTER", "DONCASTER", "PETERBOROUGH", "CARLISLE", "PRESTON",
            "BATH SPA", "CANTERBURY WEST", "DOVER PRIORY", "GATWICK AIRPORT", "STANSTED AIRPORT",
            "LANCASTER", "DURHAM", "DERBY", "HULL", "LINCOLN",
            "IPSWICH", "WORCESTER", "HEREFORD", "SHREWSBURY", "MILTON KEYNES",
            "COVENTRY", "WOLVERHAMPTON", "STOKE ON TRENT", "BLACKPOOL NORTH", "SCARBOROUGH",
            "WEYMOUTH", "PORTSMOUTH HBR", "HASTINGS", "MARGATE",
        };
        static readonly string[] Cities = new string[]
        {
            "NEW YORK JFK", "PARIS CDG", "AMSTERDAM", "DUBAI", "SINGAPORE",
            "HONG KONG", "TOKYO HANEDA", "LOS ANGELES", "SAN FRANCISCO", "CHICAGO",
            "TORONTO", "MADRID", "BARCELONA", "ROME", "MILAN",
            "ATHENS", "ISTANBUL", "REYKJAVIK", "OSLO", "STOCKHOLM",
            "COPENHAGEN", "HELSINKI", "BERLIN", "MUNICH", "VIENNA",
            "ZURICH", "GENEVA", "LISBON", "DUBLIN", "EDINBURGH",
            "BELFAST", "SYDNEY", "MELBOURNE", "AUCKLAND", "JOHANNESBURG",
            "CAPE TOWN", "NAIROBI", "CAIRO", "MUMBAI", "DELHI",
            "BANGKOK", "KUALA LUMPUR", "SEOUL", "BEIJING", "SHANGHAI",
            "MIAMI", "BOSTON", "WASHINGTON", "VANCOUVER", "MEXICO CITY",
            "RIO DE JANEIRO", "BUENOS AIRES", "NICE", "MALAGA", "PALMA",
            "FARO", "TENERIFE", "PRAGUE", "BUDAPEST", "KRAKOW",
            "DOHA", "ABU DHABI", "VENICE", "NAPLES", "MARRAKECH",
            "MALTA", "LARNACA",
        };
        static readonly string[] Airlines = new string[]
        {
            "CD", "AQ", "BV", "EX", "FJ", "GR", "HN", "JX", "KV", "LT",
            "MZ", "OP", "RQ", "SV", "TW", "VY", "WK", "ZB",
        };

        /// <summary>
        /// Scheduled times rise along the list because Add always schedules after the last entry.
        /// The first rows entries are shown, and the extra four are a buffer.
        /// </summary>
        readonly List<Departure> list = new List<Departure>();
        readonly Random rnd;
        /// <summary>
        /// MinValue means no event is scheduled yet. The first Update replaces it.
        /// </summary>
        DateTime nextEvent = DateTime.MinValue;

        public Timetable(BoardStyle style, Random rnd)
        {
            this.Style = style;
            this.rnd = rnd;
        }

        /// <summary>Column widths in characters; the pieces joined are the row's text.</summary>
        public int[] ColumnWidths
        {
            // Widths add up to 33 characters for a railway board and 38 for an airport board.
            get { return Style == BoardStyle.Railway ? new int[] { 5, 16, 3, 9 } : new int[] { 5, 6, 14, 3, 10 }; }
        }
        /// <summary>Header labels, one per column.</summary>
        public string[] Labels
        {
            get { return Style == BoardStyle.Railway ? new string[] { "TIME", "DESTINATION", "PLAT", "EXPECTED" } : new string[] { "TIME", "FLIGHT", "DESTINATION", "GATE", "REMARKS" }; }
        }

        /// <summary>Advance simulated time: trim flown services, fill the board and fire random events.</summary>
        public void Update(DateTime now, int rows)
        {
            // Trimming comes before topping up, so after Update the list holds at least rows + 4
            // services.
            list.RemoveAll(d => now >= d.LeavesAt);
            while (list.Count < rows + 4) Add(now, rows);
            if (nextEvent == DateTime.MinValue) nextEvent = now.AddSeconds(EventSeconds());
            if (now >= nextEvent)
            {
                RandomEvent(now, rows);
                nextEvent = now.AddSeconds(EventSeconds());
            }
        }

        /// <summary>One fixed-width text line per row.</summary>
        public string[] RowTexts(DateTime now, int rows, bool use24Hour)
        {
            int[] w = ColumnWidths;
            int width = 0;
            foreach (int c in w) width += c;

            string[] lines = new string[rows];
            for (int r = 0; r < rows; r++)
            {
                // Missing services become space-filled lines of full width, so every line has the
                // same length.
                if (r >= list.Count)
                {
                    lines[r] = new string(' ', width);
                    continue;
                }
                Departure d = list[r];
                string time = Time(d.Scheduled, use24Hour);
                string status = Status(d, now, use24Hour);
                string[] cells = Style == BoardStyle.Railway
                    ? new string[] { time, d.Destination, d.Stand, status }
                    : new string[] { time, d.Code, d.Destination, d.Stand, status };

                StringBuilder sb = new StringBuilder(width);
                for (int i = 0; i < w.Length; i++)
                {
                    string cell = cells[i] ?? "";
                    // Cells are cut to their column and then padded. For example, "EXP 9:55" (8
                    // characters) is padded to the railway status width of 9.
                    if (cell.Length > w[i]) cell = cell.Substring(0, w[i]);
                    sb.Append(cell.PadRight(w[i]));
                }
                lines[r] = sb.ToString();
            }
            return lines;
        }

        /// <summary>Scheduled departure: 24h "09:48", or 12h "9:48" left-padded to width 5.</summary>
        public static string Time(DateTime t, bool use24Hour)
        {
            if (use24Hour) return t.ToString("HH:mm");
            // Hour 0 maps to 12, and there is no AM/PM marker. For example, 00:05 becomes "12:05"
            // and 13:07 becomes " 1:07".
            int h = t.Hour % 12;
            if (h == 0) h = 12;
            return (h + ":" + t.Minute.ToString("00")).PadLeft(5);
        }

        string Status(Departure d, DateTime now, bool use24Hour)
        {
            if (d.Cancelled) return "CANCELLED";
            // True while a delay exists but has not yet been announced.
            bool delayed = d.Delay > 0 && now < d.DelayKnownAt;
            double left = (d.LeavesAt - now).TotalMinutes;

            if (Style == BoardStyle.Railway)
            {
                // Railway order is: within a minute of leaving shows DEPARTING, no delay shows ON
                // TIME, an announced delay shows the expected time, and otherwise DELAYED.
                if (left <= 1) return "DEPARTING";
                if (d.Delay <= 0) return "ON TIME";
                if (!delayed) return "EXP " + Time(d.Expected, use24Hour).Trim();
                return "DELAYED";
            }
            // An unannounced delay hides the gate phases. After that, minutes left choose the
            // phase; for example, 15 minutes left gives "GO TO GATE".
            if (delayed) return "DELAYED";
            if (left <= 1) return "CLOSED";
            if (left <= 4) return "FINAL CALL";
            if (left <= 12) return "BOARDING";
            if (left <= 20) return "GO TO GATE";
            if (d.Delay <= 0) return "ON TIME";
            return "EXP " + Time(d.Expected, use24Hour).Trim();
        }

        int MeanSpacing
        {
            get
            {
                // Mean gap between services in minutes: Calm 6, Normal 3, Busy 2, with one more
                // minute on airport boards.
                int m = Activity == Activity.Calm ? 6 : Activity == Activity.Busy ? 2 : 3;
                return m + (Style == BoardStyle.Airport ? 1 : 0);
            }
        }

        double EventSeconds()
        {
            double m = Activity == Activity.Calm ? 45 : Activity == Activity.Busy ? 12 : 25;
            // Uniform between half and one and a half times the base. For Normal, that is 12.5 to
            // 37.5 seconds.
            return m * (0.5 + rnd.NextDouble());
        }

        void Add(DateTime now, int rows)
        {
            DateTime sched;
            // The first service is rounded down to the minute and placed 1 to 3 minutes ahead.
            if (list.Count == 0)
                sched = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes(1 + rnd.Next(3));
            else
                sched = list[list.Count - 1].Scheduled.AddMinutes(1 + rnd.Next(2 * MeanSpacing - 1));

            // DelayKnownAt = now leaves nothing pending for a service without a delay.
            Departure d = new Departure { Scheduled = sched, DelayKnownAt = now };
            d.Destination = PickDestination(rows);
            d.Stand = NewStand(null);
            d.Code = Airlines[rnd.Next(Airlines.Length)] + " " + rnd.Next(100, 1000);
            double roll = rnd.NextDouble();
            // 3% of new services are cancelled, 12% are delayed, and the rest run on time.
            if (roll < 0.03) d.Cancelled = true;
            else if (roll < 0.15) Delay(d, now);
            list.Add(d);
        }

        /// <summary>A destination not already on the visible board.</summary>
        string PickDestination(int rows)
        {
            string[] pool = Style == BoardStyle.Railway ? Stations : Cities;
            HashSet<string> visible = new HashSet<string>();
            // Add runs only while the list is shorter than rows + 4, so this window starts at 0
            // and covers every listed service.
            for (int i = Math.Max(0, list.Count - rows - 4); i < list.Count; i++) visible.Add(list[i].Destination);
            string d = pool[rnd.Next(pool.Length)];
            // Gives up after 20 retries, so a repeated destination is possible, but the loop
            // always ends.
            for (int tries = 0; tries < 20 && visible.Contains(d); tries++) d = pool[rnd.Next(pool.Length)];
            return d;
        }

        string NewStand(string old)
        {
            string s;
            do
            {
                // Railway stands are platforms 1 to 14. Airport stands are a gate letter A to D
                // plus 1 to 32, such as "C17". Looping while equal to old guarantees a change;
                // with null, one pass is enough.
                s = Style == BoardStyle.Railway ? (1 + rnd.Next(14)).ToString()
                                                : ((char)('A' + rnd.Next(4))) + (1 + rnd.Next(32)).ToString();
            } while (s == old);
            return s;
        }

        void Delay(Departure d, DateTime now)
        {
            // Adds 3 to 30 minutes on top of any existing delay.
            d.Delay += 3 + rnd.Next(28);
            // Half of delays are announced at once; the rest are announced 1 to 4 minutes later.
            d.DelayKnownAt = rnd.NextDouble() < 0.5 ? now : now.AddMinutes(1 + rnd.Next(4));
            DateTime floor = d.DelayKnownAt.AddMinutes(3);
            // Keeps the expected time at least 3 minutes after the announcement. For example:
            // scheduled 10:00, now 09:58, delay 3 gives expected 10:01 and known at 10:00. The
            // floor is 10:03, so the delay rises to 5.
            if (d.Expected < floor) d.Delay += (int)Math.Ceiling((floor - d.Expected).TotalMinutes);
        }

        void RandomEvent(DateTime now, int rows)
        {
            List<Departure> movable = new List<Departure>();
            for (int i = 0; i < Math.Min(rows, list.Count); i++)
            {
                Departure d = list[i];
                // Only shown, non-cancelled services more than 4 minutes from leaving are changed,
                // so nothing shifts at the last moment.
                if (!d.Cancelled && (d.LeavesAt - now).TotalMinutes > 4) movable.Add(d);
            }
            if (movable.Count == 0) return;
            Departure dep = movable[rnd.Next(movable.Count)];

            double r = rnd.NextDouble();
            // 45% delay, 30% stand change, 19% delay reduction, 6% cancellation.
            if (r < 0.45) Delay(dep, now);
            else if (r < 0.75) dep.Stand = NewStand(dep.Stand);
            else if (r < 0.94)
            {
                // A service with no delay cannot be brought forward, so it gets a stand change
                // instead.
                if (dep.Delay == 0) { dep.Stand = NewStand(dep.Stand); return; }
                // Cuts the delay by 3 to 10 minutes, never below zero, and announces it now. The
                // loop after this raises the delay back until the expected time is at least 3
                // minutes away.
                dep.Delay = Math.Max(0, dep.Delay - (3 + rnd.Next(8)));
                dep.DelayKnownAt = now;
                while (dep.Expected < now.AddMinutes(3)) dep.Delay++;
            }
            else dep.Cancelled = true;
        }
    }
}
