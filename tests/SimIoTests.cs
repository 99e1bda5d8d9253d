using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TCSimIo;
using Xunit;

namespace Tests
{
    public class SimIoTests
    {
        static SimIoTests()
        {
            // As in the simulator, other ports stand before the ones a test uses: a 1-byte flag
            // takes index 0.
            new SimIo().IoConnectSpecSize("Sim.Flag", 1);
        }

        readonly SimIo simIo = new SimIo();

        static string Line(string name, int value)
        {
            return " Name: " + name.PadRight(35) + "Value: " + value;
        }

        [Fact]
        public void WrittenValuesAreReadBack()
        {
            int speed = simIo.IoConnect("S1.Speed");
            int bytes = simIo.IoConnectSpecSize("S1.Bytes", 2);
            simIo.IoWrite(speed, 258);
            simIo.IoWriteSpecSize(bytes, new List<byte> { 7, 9 }, 2);

            Assert.Equal(258, BitConverter.ToInt32(simIo.IoRead(speed), 0));
            Assert.Equal(new byte[] { 7, 9 }, simIo.IoReadSpecSize(bytes, 2));
        }

        [Fact]
        public void OverrideValueIsReadWhileEnabled()
        {
            int gear = simIo.IoConnect("S2.Gear");
            simIo.IoWrite(gear, 3);
            Assert.False(simIo.IoOverrideIsEnabled(gear));

            simIo.IoOverrideEnable(gear);
            simIo.IoOverrideSetValue(gear, 5);
            Assert.True(simIo.IoOverrideIsEnabled(gear));
            Assert.Equal(5, BitConverter.ToInt32(simIo.IoRead(gear), 0));
            Assert.Equal(5, BitConverter.ToInt32(simIo.IoOverrideGetValue(gear), 0));
            simIo.IoOverrideSetValueSpecSize(gear, new List<byte> { 6, 0 }, 2);
            Assert.Equal(new byte[] { 6, 0 }, simIo.IoOverrideGetValueSpecSize(gear, 2));

            simIo.IoOverrideDisable(gear);
            Assert.False(simIo.IoOverrideIsEnabled(gear));
            Assert.Equal(3, BitConverter.ToInt32(simIo.IoRead(gear), 0));
        }

        [Fact]
        public void PortInformationDescribesTheConnectedPort()
        {
            int index = simIo.IoGetNumEntries();
            simIo.IoConnectSpecSize("S3.Position", 8);

            Assert.Equal(index + 1, simIo.IoGetNumEntries());
            Assert.Equal("S3.Position", simIo.IoGetNameInfo(index));
            Assert.Equal("S3.Position", simIo.IoGetNameInformation(index, simIo.IoGetNameLength(index)));
            Assert.Equal(8, simIo.IoGetSizeInfo(index));
            Assert.Equal(8, simIo.IoGetSizeInformation(index));
            Assert.True(simIo.IoGetInUseInfo(index));
            Assert.True(simIo.IoGetInUseInformation(index));
        }

        [Fact]
        public void DisconnectAllLeavesNoPortInUse()
        {
            simIo.IoConnect("S6.Out");
            simIo.IoDisconnectAll();
            for (int index = 0; index < simIo.IoGetNumEntries(); index++)
                Assert.False(simIo.IoGetInUseInfo(index));
        }

        [Fact]
        public void SnapshotLogsWriteTheSelectedPortsOnce()
        {
            foreach (string name in new[] { "S4.Speed", "S4.Gear", "S4.Temp" })
                simIo.IoWrite(simIo.IoConnect(name), name.Length);
            string file = Path.GetTempFileName();

            // Sim.Flag, at index 0, is a 1-byte port.
            simIo.IoLogIncl(file, "S4.Ge", new List<string> { "Sim.Flag", "S4.Gear", "S4.Temp" });
            Assert.Equal(new[] { Line("Sim.Flag", 0), Line("S4.Gear", 7), Line("S4.Temp", 7) }, File.ReadAllLines(file));

            simIo.IoLogExcl(file, "S4.", new List<string> { "S4.Gear" });
            Assert.Equal(new[] { Line("S4.Speed", 8), Line("S4.Temp", 7) }, File.ReadAllLines(file));
            simIo.IoLogExcl(file, "Sim.", new List<string>());
            Assert.Equal(new[] { Line("Sim.Flag", 0) }, File.ReadAllLines(file));
        }

        [Fact]
        public void ChangeLogWritesTheStartValuesAndEachChangeOnce()
        {
            int level = simIo.IoConnect("S5.Level");
            simIo.IoConnect("S5.Pressure");
            simIo.IoWriteSpecSize(simIo.IoConnectSpecSize("S5.Valve", 2), new List<byte> { 1, 1 }, 2);
            simIo.IoWrite(level, 1);
            string file = Path.GetTempFileName();

            simIo.IoStartTimeLog(file, new List<string> { "S5.Level", "S5.Pressure", "S5.Valve" }, true);
            Thread.Sleep(200);
            simIo.IoWrite(level, 2);
            Thread.Sleep(200);
            simIo.IoStopTimeLog();
            Thread.Sleep(200);

            string[] lines = File.ReadAllLines(file);
            Assert.Equal(4, lines.Length);
            Assert.Equal(" Name: " + "S5.Level".PadRight(32) + "Value: 1         Time: 0 ms", lines[0]);
            Assert.Equal(" Name: " + "S5.Pressure".PadRight(32) + "Value: 0         Time: 0 ms", lines[1]);
            Assert.Equal(" Name: " + "S5.Valve".PadRight(32) + "Value: 257       Time: 0 ms", lines[2]);
            Assert.StartsWith(" Name: " + "S5.Level".PadRight(32) + "Value: 2         Time: ", lines[3]);
            Assert.NotEqual("0 ms", lines[3].Substring(lines[3].LastIndexOf("Time: ") + 6));
        }
    }
}
