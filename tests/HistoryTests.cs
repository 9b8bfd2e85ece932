/*
 * Tests History's line limit and HistoryComboBox's most-recent-first ordering, each against a
 * fresh temp file.
 */
using System.IO;
using Xunit;

namespace WebToolStarter.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Writes one history entry per line to a new temp file and returns its path.
        /// </summary>
        static string HistoryFile(params string[] lines)
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            return file;
        }

        [Fact]
        public void LoadAndSave_KeepAtMostTheLimit()
        {
            // With a limit of 2, the file lines a, b, c load as a, b; saving x, y, z then writes
            // only x, y.
            var history = new History(HistoryFile("a", "b", "c"), 2);
            Assert.Equal(new[] { "a", "b" }, history.LoadHistory());

            history.SaveHistory(new[] { "x", "y", "z" });
            Assert.Equal(new[] { "x", "y" }, File.ReadAllLines(history.file));
        }

        [Fact]
        public void AddHistory_PutsNewUrlOnTopAndCutsAtLimit()
        {
            var combo = new HistoryComboBox();
            combo.LoadHistory(HistoryFile("a", "b"), 2);
            combo.Text = "new";
            // The new text goes on top and pushes out "b", because a limit of 2 keeps only two
            // entries.
            combo.AddHistory();
            combo.SaveHistory();
            Assert.Equal(new[] { "new", "a" }, File.ReadAllLines(combo.URLHistory.file));
        }

        [Fact]
        public void AddHistory_MovesKnownUrlToTop()
        {
            var combo = new HistoryComboBox();
            combo.LoadHistory(HistoryFile("a", "b", "c"), 3);
            combo.Text = "c";
            // "c" is already in the history, so it moves to the top instead of being added twice,
            // giving c, a, b.
            combo.AddHistory();
            combo.SaveHistory();
            Assert.Equal(new[] { "c", "a", "b" }, File.ReadAllLines(combo.URLHistory.file));
        }
    }
}
