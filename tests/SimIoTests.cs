/*
 * Tests SimIo against a port table shared by the whole process. It covers reads and writes of
 * plain and sized values, overrides, port information, disconnecting, the two snapshot logs and
 * the timed change log. Ports connected by any test stay in the table for the rest of the run, so
 * each test uses names with its own prefix. Tests assert on those names or on index positions they
 * measure themselves.
 */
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
        /// <summary>
        /// A static constructor runs once, before any test in the class, so no test can connect a
        /// port ahead of Sim.Flag.
        /// </summary>
        static SimIoTests()
        {
            // As in the simulator, other ports stand before the ones a test uses: a 1-byte flag
            // takes index 0.
            new SimIo().IoConnectSpecSize("Sim.Flag", 1);
        }

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own SimIo, yet all of them
        /// reach the same ports.
        /// </summary>
        readonly SimIo simIo = new SimIo();

        /// <summary>
        /// Builds one snapshot log line: the name padded to 35 characters, then the value in
        /// decimal, so Line("Snapshot.Gear", 13) puts 22 spaces after the name.
        /// </summary>
        static string Line(string name, int value)
        {
            return " Name: " + name.PadRight(35) + "Value: " + value;
        }

        [Fact]
        public void WrittenValuesAreReadBack()
        {
            int speed = simIo.IoConnect("ReadWrite.Speed");
            int bytes = simIo.IoConnectSpecSize("ReadWrite.Bytes", 2);
            // 258 is 2 + 1·256, so reading it back checks that both low bytes keep their order.
            simIo.IoWrite(speed, 258);
            simIo.IoWriteSpecSize(bytes, new List<byte> { 7, 9 }, 2);

            Assert.Equal(258, BitConverter.ToInt32(simIo.IoRead(speed), 0));
            Assert.Equal(new byte[] { 7, 9 }, simIo.IoReadSpecSize(bytes, 2));
        }

        [Fact]
        public void OverrideValueIsReadWhileEnabled()
        {
            int gear = simIo.IoConnect("Override.Gear");
            simIo.IoWrite(gear, 3);
            // A fresh port starts with override off, so reads return the written 3.
            Assert.False(simIo.IoOverrideIsEnabled(gear));

            simIo.IoOverrideEnable(gear);
            simIo.IoOverrideSetValue(gear, 5);
            Assert.True(simIo.IoOverrideIsEnabled(gear));
            Assert.Equal(5, BitConverter.ToInt32(simIo.IoRead(gear), 0));
            Assert.Equal(5, BitConverter.ToInt32(simIo.IoOverrideGetValue(gear), 0));
            // The sized setter writes two bytes, replacing the override value 5 with 6.
            simIo.IoOverrideSetValueSpecSize(gear, new List<byte> { 6, 0 }, 2);
            Assert.Equal(new byte[] { 6, 0 }, simIo.IoOverrideGetValueSpecSize(gear, 2));

            simIo.IoOverrideDisable(gear);
            Assert.False(simIo.IoOverrideIsEnabled(gear));
            // Disabling leaves the written value untouched, so reads fall back to 3 while the
            // override still holds 6.
            Assert.Equal(3, BitConverter.ToInt32(simIo.IoRead(gear), 0));
        }

        [Fact]
        public void PortInformationDescribesTheConnectedPort()
        {
            // The count before connecting becomes the new port's index, as ports are appended in
            // order.
            int index = simIo.IoGetNumEntries();
            simIo.IoConnectSpecSize("Info.Position", 8);

            Assert.Equal(index + 1, simIo.IoGetNumEntries());
            Assert.Equal("Info.Position", simIo.IoGetNameInfo(index));
            // The direct lookup and the one given a length from IoGetNameLength must both return
            // the full name.
            Assert.Equal("Info.Position", simIo.IoGetNameInformation(index, simIo.IoGetNameLength(index)));
            Assert.Equal(8, simIo.IoGetSizeInfo(index));
            Assert.Equal(8, simIo.IoGetSizeInformation(index));
            Assert.True(simIo.IoGetInUseInfo(index));
            Assert.True(simIo.IoGetInUseInformation(index));
        }

        [Fact]
        public void DisconnectAllLeavesNoPortInUse()
        {
            // The loop covers ports connected by every earlier test too, so none may stay marked
            // in use.
            simIo.IoConnect("Disconnect.Out");
            simIo.IoDisconnectAll();
            for (int index = 0; index < simIo.IoGetNumEntries(); index++)
                Assert.False(simIo.IoGetInUseInfo(index));
        }

        [Fact]
        public void SnapshotLogsWriteTheSelectedPortsOnce()
        {
            // Each port's value is its name's length, 14 for Snapshot.Speed and 13 for the other
            // two, which tells the lines apart.
            foreach (string name in new[] { "Snapshot.Speed", "Snapshot.Gear", "Snapshot.Temp" })
                simIo.IoWrite(simIo.IoConnect(name), name.Length);
            string file = Path.GetTempFileName();

            // Sim.Flag, at index 0, is a 1-byte port.
            simIo.IoLogIncl(file, "Snapshot.Ge", new List<string> { "Sim.Flag", "Snapshot.Gear", "Snapshot.Temp" });
            // Snapshot.Gear both matches the pattern and is listed, yet appears once;
            // Snapshot.Speed matches neither and is left out; the never-written flag reads 0.
            Assert.Equal(new[] { Line("Sim.Flag", 0), Line("Snapshot.Gear", 13), Line("Snapshot.Temp", 13) }, File.ReadAllLines(file));

            // The exclusion log takes ports matching the pattern minus the listed ones, and
            // rewrites the file, so only the new lines are read back.
            simIo.IoLogExcl(file, "Snapshot.", new List<string> { "Snapshot.Gear" });
            Assert.Equal(new[] { Line("Snapshot.Speed", 14), Line("Snapshot.Temp", 13) }, File.ReadAllLines(file));
            // With an empty list only the pattern counts, and Sim. matches the flag port alone
            // among all ports in the table.
            simIo.IoLogExcl(file, "Sim.", new List<string>());
            Assert.Equal(new[] { Line("Sim.Flag", 0) }, File.ReadAllLines(file));
        }

        /// <summary>
        /// The change log writes every listed port at time 0, then one line per value change,
        /// giving four lines: three start values and Level's change to 2.
        /// </summary>
        [Fact]
        public void ChangeLogWritesTheStartValuesAndEachChangeOnce()
        {
            int level = simIo.IoConnect("ChangeLog.Level");
            simIo.IoConnect("ChangeLog.Pressure");
            // Valve's two bytes of 1 read back as 1 + 1·256 = 257.
            simIo.IoWriteSpecSize(simIo.IoConnectSpecSize("ChangeLog.Valve", 2), new List<byte> { 1, 1 }, 2);
            simIo.IoWrite(level, 1);
            string file = Path.GetTempFileName();

            simIo.IoStartTimeLog(file, new List<string> { "ChangeLog.Level", "ChangeLog.Pressure", "ChangeLog.Valve" }, true);
            Thread.Sleep(200);
            simIo.IoWrite(level, 2);
            Thread.Sleep(200);
            simIo.IoStopTimeLog();
            // The wait after stopping lets the logging thread finish and close the file before it
            // is read.
            Thread.Sleep(200);

            string[] lines = File.ReadAllLines(file);
            Assert.Equal(4, lines.Length);
            // Change log lines pad names to 32 rather than 35, and pad the value to 10 characters
            // before the time; Pressure was never written, so it reads 0.
            Assert.Equal(" Name: " + "ChangeLog.Level".PadRight(32) + "Value: 1         Time: 0 ms", lines[0]);
            Assert.Equal(" Name: " + "ChangeLog.Pressure".PadRight(32) + "Value: 0         Time: 0 ms", lines[1]);
            Assert.Equal(" Name: " + "ChangeLog.Valve".PadRight(32) + "Value: 257       Time: 0 ms", lines[2]);
            Assert.StartsWith(" Name: " + "ChangeLog.Level".PadRight(32) + "Value: 2         Time: ", lines[3]);
            // The change came about 200 ms after the start, so its time must differ from 0 ms.
            Assert.NotEqual("0 ms", lines[3].Substring(lines[3].LastIndexOf("Time: ") + 6));
        }
    }
}
