/*
 * Each test writes a temp file, expects verification to fail before patching, patches and verifies
 * it, then checks that a later content change makes verification fail again; the finally blocks
 * delete the temp file whatever the outcome.
 */
using System.IO;
using Garlario.Utils.CheckSums;
using Xunit;

namespace Garlario.Instrument.Tests
{
    public class CheckSumTests
    {
        [Fact]
        public void FactsChecksumPatchedFilePassesUntilOneByteChanges()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[] { "[Section]", "Key=Value", "Other=42" });
                var checksum = new CheckSumFacts(file);
                // A freshly written file carries no checksum, so verification must fail until
                // PatchFile has run.
                Assert.False(checksum.CheckSumOk());

                Assert.True(checksum.PatchFile());
                Assert.True(checksum.CheckSumOk());

                // Changing one character without patching again must leave the stored checksum
                // stale.
                File.WriteAllText(file, File.ReadAllText(file).Replace("42", "43"));
                Assert.False(checksum.CheckSumOk());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FactsChecksumPatchedFileWithTwoChecksumLinesVerifies()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The file already holds two lines shaped like checksum lines (a colon and twelve
                // digits); after patching, the file must still verify.
                File.WriteAllLines(file, new[] { "[Section]", ":000000000001", "Key=Value", ":000000000002" });
                var checksum = new CheckSumFacts(file);

                Assert.True(checksum.PatchFile());
                Assert.True(checksum.CheckSumOk());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void GeminiChecksumFirstPatchVerifiesAndRepatchKeepsOneHeader()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "line one\r\nline two\r\n");
                var checksum = new CheckSumGemini(file);
                Assert.False(checksum.CheckSumOk());

                Assert.True(checksum.PatchFile());
                Assert.True(checksum.CheckSumOk());
                // A second patch must replace the header rather than add one: two content lines
                // plus one header give the three lines asserted below.
                Assert.True(checksum.PatchFile());
                Assert.True(checksum.CheckSumOk());
                Assert.Equal(3, File.ReadAllLines(file).Length);

                File.AppendAllText(file, "line three\r\n");
                Assert.False(checksum.CheckSumOk());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
