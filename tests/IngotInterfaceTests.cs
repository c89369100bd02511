/*
 * Drives IngotInterface directly against the chassis that a TestChassis lists. LoadLibrary must
 * succeed before Search, and Search fills the chassis count and the lookups by unique id. One test
 * checks chassis and module identification; the other checks that setters reach a chassis and
 * getters read the values back, and that an unknown id gives an error code rather than an
 * exception.
 */
using System.Text;
using Xunit;

namespace ingIOLib.Tests
{
    public class IngotInterfaceTests
    {
        [Fact]
        public void AnswersAboutTheChassisTheDriverHolds()
        {
            using (new TestChassis("MY11110001 SN0001 M9010A 1A01", "MY22220002 SN0002 M9018B 1A02"))
            {
                var ingot = new IngotInterface();
                Assert.Equal(IngotInterface.Error.NONE, ingot.LoadLibrary());
                // Search is what makes the two listed chassis known, so NumberOfChassis and the
                // lookups below all come after it.
                ingot.Search();
                Assert.Equal(2u, ingot.NumberOfChassis);
                Assert.True(ingot.DoesChassisExist("MY22220002"));

                // A chassis whose flash structures are not initialised yet (the second supported PID) is initialised on the way.
                Assert.True(ingot.GetChassisInfo("MY22220002", out string vendor, out string model, out string serial, out int vid, out int pid));
                // Vendor and VID are not in the list line; the PID 1A02 from the line comes back
                // formatted as 0x1A02.
                Assert.Equal(new[] { "Keysight Technologies", "M9018B", "SN0002", "0x2A8D", "0x1A02" },
                    new[] { vendor, model, serial, IngotInterface.VIDToString(vid), IngotInterface.PIDtoString(pid) });
                Assert.False(ingot.GetChassisInfo("MY99999999", out vendor, out model, out serial, out vid, out pid));

                // The driver calls take the unique id as a StringBuilder whose capacity is
                // StringSize.UNIQUE_ID.
                var id = new StringBuilder("MY11110001", (int)IngotInterface.StringSize.UNIQUE_ID);
                Assert.Equal(0, ingot.ingSetModuleIdentifier(id, 3, new StringBuilder("M9381A"), new StringBuilder("M-77"), new StringBuilder("BS123"), 0x4A21));
                // The setter above is given 3 and this read is given 2 for the same module, so the
                // two calls number slots differently.
                Assert.True(ingot.GetModuleInfo("MY11110001", 2, out model, out string manufacturing, out serial, out pid));
                Assert.Equal(new[] { "M9381A", "M-77", "BS123" }, new[] { model, manufacturing, serial });
                Assert.Equal(0x4A21, pid);
                // An empty slot still reports true, with an empty model string.
                Assert.True(ingot.GetModuleInfo("MY11110001", 0, out model, out manufacturing, out serial, out pid)); // empty slot
                Assert.Equal("", model);
            }
        }

        [Fact]
        public void BoundSettersReachTheChassisAndGettersReadBack()
        {
            using (new TestChassis("MY11110001 SN0001 M9010A 1A01"))
            {
                var ingot = new IngotInterface();
                ingot.LoadLibrary();
                ingot.Search();
                var id = new StringBuilder("MY11110001", (int)IngotInterface.StringSize.UNIQUE_ID);

                Assert.Equal(0, ingot.ingSetFanSpeed(id, false, 72.5));
                Assert.Equal(0, ingot.ingGetFanSpeedSettings(id, out bool autoControl, out double speed));
                Assert.False(autoControl);
                Assert.Equal(72.5, speed);

                Assert.Equal(0, ingot.ingSetTrigger(id, (uint)IngotInterface.Trigger.TRIG_IN, 1, 5, true));
                Assert.Equal(0, ingot.ingGetTriggerSettings(id, (uint)IngotInterface.Trigger.TRIG_IN, out uint direction, out uint internalTrigger, out bool invert));
                Assert.Equal(new uint[] { 1, 5 }, new[] { direction, internalTrigger });
                Assert.True(invert);

                // An unknown chassis gives the CHASSIS_NOT_FOUND code as the return value, and
                // nothing is thrown.
                Assert.Equal((int)IngotInterface.Error.CHASSIS_NOT_FOUND, ingot.ingSetFanSpeed(new StringBuilder("MY99999999"), true, 0));
                Assert.Equal("Chassis not found.", IngotInterface.ErrorToString((int)IngotInterface.Error.CHASSIS_NOT_FOUND));
            }
        }
    }
}
