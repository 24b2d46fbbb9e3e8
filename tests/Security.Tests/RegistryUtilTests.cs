using CardDispenserService.Utils;
using Xunit;

namespace Security.Tests
{
    public class RegistryUtilTests
    {
        [Fact]
        public void FullSettingsAreRead()
        {
            // Values are stored as DWord. BaudRate comes back as uint, hence 38400u.
            TestRegistry.SetServiceKey(5051, 3, 38400);
            var settings = RegistryUtil.LoadSettings();
            Assert.Equal(5051, settings.ServerPort);
            Assert.Equal(3, settings.DispenserComPort);
            Assert.Equal(38400u, settings.BaudRate);
        }

        [Fact]
        public void MissingKeyOrPortGivesNoSettings()
        {
            TestRegistry.DeleteServiceKey();
            Assert.Null(RegistryUtil.LoadSettings());
            // A missing TCP port voids all settings, unlike a missing baud rate.
            TestRegistry.SetServiceKey(null, 1, 9600);
            Assert.Null(RegistryUtil.LoadSettings());
        }

        [Theory]
        [InlineData(null)]
        [InlineData(12345)]
        public void MissingOrInvalidBaudRateFallsBackTo9600AndIsWrittenBack(int? baudRate)
        {
            // 12345 is not accepted as a baud rate, so 9600 is used and also written back to the
            // key.
            TestRegistry.SetServiceKey(5051, 1, baudRate);
            Assert.Equal(9600u, RegistryUtil.LoadSettings().BaudRate);
            Assert.Equal(9600, TestRegistry.GetServiceValue("DispenerBaudRate"));
        }
    }
}
