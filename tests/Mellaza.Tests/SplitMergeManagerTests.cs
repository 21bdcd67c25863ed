/*
 * Tests splitting a file into numbered piece files and merging them back, inside a temporary
 * folder owned by each test instance. A split takes a source, a destination prefix, a held-back
 * first-piece size and a piece size. It writes prefix-N.bin files whose lengths GetDataSizeInPiece
 * predicts. A merge takes the same prefix and rebuilds the source byte for byte. Both calls run
 * while another read handle is open on their input. A missing source makes split return false and
 * gives a piece size of zero.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mellaza.Managers;
using Xunit;

namespace Mellaza.Tests
{
    public class SplitMergeManagerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "MellazaSplit" + Guid.NewGuid().ToString("N"));

        public SplitMergeManagerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SplitsWithOffsetIntoPiecesOfTheExpectedSizesAndMergesBack()
        {
            // 5.5 MB split into 2 MB pieces with 1 MB held back on the first: 1 + 2 + 2 + 0.5 MB.
            byte[] data = new byte[(int)(UnitConvert.MBToByte(5) + UnitConvert.MBToByte(1) / 2)];
            // The fixed seed makes the test data the same on every run.
            new Random(7).NextBytes(data);
            string source = Path.Combine(_dir, "base.wim");
            File.WriteAllBytes(source, data);
            string dest = Path.Combine(_dir, "piece");
            BackgroundWorker worker = new BackgroundWorker();

            // Another program has the image open for reading, as it may on a read-only disc.
            using (File.OpenRead(source))
            {
                Assert.True(SplitMergeManager.Worker_SplitFile(worker, source, dest, 1, 2));
            }

            string[] pieces = Directory.GetFiles(_dir, "piece-*.bin");
            Assert.Equal(4, pieces.Length);
            for (int n = 1; n <= 4; n++)
            {
                long expected = SplitMergeManager.GetDataSizeInPiece(source, UnitConvert.MBToByte(1), UnitConvert.MBToByte(2), n);
                Assert.Equal(expected, new FileInfo(string.Format("{0}-{1}.bin", dest, n)).Length);
            }
            // The first piece holds just the 1 MB offset, and the last holds what remains: 5.5 − 1
            // − 2 − 2 = 0.5 MB.
            Assert.Equal(UnitConvert.MBToByte(1), new FileInfo(dest + "-1.bin").Length);
            Assert.Equal(UnitConvert.MBToByte(1) / 2, new FileInfo(dest + "-4.bin").Length);

            string merged = Path.Combine(_dir, "merged.wim");
            using (File.OpenRead(dest + "-1.bin"))
            {
                Assert.True(SplitMergeManager.Worker_MergeFiles(worker, dest, merged));
            }
            // Equal bytes show that the merge exactly reverses the split, with the pieces taken in
            // order.
            Assert.True(data.SequenceEqual(File.ReadAllBytes(merged)));
        }

        [Fact]
        public void SplitFailsOnAMissingSource()
        {
            // Progress reporting is enabled here, so a ReportProgress call on the failure path
            // would not throw.
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            string missing = Path.Combine(_dir, "missing.wim");

            Assert.False(SplitMergeManager.Worker_SplitFile(worker, missing, Path.Combine(_dir, "p"), 1, 2));
            // The overload with an extra argument must also fail on a missing source.
            Assert.False(SplitMergeManager.Worker_SplitFile(worker, missing, Path.Combine(_dir, "p"), 1, 2, 1));
            Assert.Equal(0, SplitMergeManager.GetDataSizeInPiece(missing, 1, 2, 1));
        }
    }
}
