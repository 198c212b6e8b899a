/*
 * Checks how the setup configuration repository reads the instrument list stored under its
 * interface's name. A valid list is parsed and its stored text left exactly as it was. Corrupt
 * text gives an empty list plus a reason in ConfigFileException.
 */
using Garlario.IoT.Client.Common.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Common.Tests
{
    public class SetupConfigurationRepositoryTests
    {
        [Fact]
        public void Stored_instrument_list_is_read_and_left_as_it_is()
        {
            // The text is compared character for character at the end, so any rewrite of the
            // entry, even one that only reformats it, fails the test.
            const string stored = "[{\"Name\":\"EVO\",\"DefaultLogPath\":\"/data/logs\",\"ApplicationLogPath\":\"\",\"InstrumentSizes\":[75,100]}]";
            using (var host = new TestHost())
            {
                host.WriteEntry(nameof(ISetupConfigurationRepository), typeof(ISetupConfigurationRepository), stored);

                var repository = host.CreateContainer("Garlario.IoT.Client.Common.RegisterInstrument").Resolve<ISetupConfigurationRepository>();

                var instrument = Assert.Single(repository.Instruments);
                Assert.Equal("EVO", instrument.Name);
                Assert.Equal("/data/logs", instrument.DefaultLogPath);
                Assert.Equal(new[] { 75, 100 }, instrument.InstrumentSizes);
                Assert.Null(repository.ConfigFileException);
                // "780" is not among the stored sizes, yet it converts to 780, so the conversion
                // does not check against the list.
                Assert.Equal(780, repository.ConvertInstrumentSizeToInt("780"));
                Assert.Equal(stored, host.ReadEntry(nameof(ISetupConfigurationRepository), typeof(ISetupConfigurationRepository)));
            }
        }

        /// <summary>
        /// Three failures, each with its own reason: a size that is not a number reports its line
        /// and position, a rejected name is quoted in the message, and truncated JSON gives a
        /// general load message.
        /// </summary>
        [Theory]
        [InlineData("[{\"Name\":\"EVO\",\"InstrumentSizes\":[\"abc\"]}]", "Following value is not in correct type format. Line: 1, Position: 39")]
        [InlineData("[{\"Name\":\"1A\"}]", "Instrument name 1A is invalid.")]
        [InlineData("[{\"Name\":\"EVO\"", "Could not load configuration file. Possible cause for this is a invalid file.")]
        public void Corrupt_stored_json_gives_an_empty_list_and_the_reason(string stored, string reason)
        {
            using (var host = new TestHost())
            {
                host.WriteEntry(nameof(ISetupConfigurationRepository), typeof(ISetupConfigurationRepository), stored);

                var repository = host.CreateContainer("Garlario.IoT.Client.Common.RegisterInstrument").Resolve<ISetupConfigurationRepository>();

                // On failure the list is empty rather than null.
                Assert.Empty(repository.Instruments);
                Assert.Equal(reason, repository.ConfigFileException);
            }
        }
    }
}
