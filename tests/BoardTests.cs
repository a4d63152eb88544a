using System;
using Xunit;

// The tests share the registry key and build WinForms windows, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DepartureBoard.Tests
{
    public class BoardTests
    {
        [Fact]
        public void BoardTurnsItsCellsToTheTimetablesRows()
        {
            Settings settings = new Settings { Style = BoardStyle.Railway, Rows = 5, Use24Hour = false };
            BoardForm board = Program.Boards(settings).Find(b => b.Timetable != null);
            DateTime now = DateTime.Now;
            board.Advance(now);
            while (board.Step()) { }

            string[] shown = Array.ConvertAll(board.Cells, row => new string(row));
            Assert.Equal(board.Timetable.RowTexts(now, 5, false), shown);
            board.Dispose();
        }

        [Theory]
        [InlineData(' ', 'B', 'A')]    // one flap forwards, not straight to the target
        [InlineData(':', 'A', ' ')]    // past the last flap the ring starts again
        [InlineData('a', 'B', 'B')]    // a character no flap holds is shown at once
        public void FlapsTurnOneCharacterAStep(char shown, char target, char next)
        {
            Assert.Equal(next, BoardForm.NextFlap(shown, target));
        }
    }
}
