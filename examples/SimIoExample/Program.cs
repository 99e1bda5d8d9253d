// Uses SimIo as its callers do, on the SimIoPort stand-in from stubs/: connect, write, read,
// override, the two snapshot logs and the change log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TCSimIo;

namespace SimIoExample
{
    static class Program
    {
        static void Main()
        {
            SimIo simIo = new SimIo();
            int speed = simIo.IoConnect("Out.Speed");
            int gear = simIo.IoConnect("Out.Gear");
            simIo.IoWrite(speed, 120);
            simIo.IoWrite(gear, 3);
            Console.WriteLine("Out.Speed reads " + BitConverter.ToInt32(simIo.IoRead(speed), 0));
            Console.WriteLine("Out.Gear reads " + BitConverter.ToInt32(simIo.IoRead(gear), 0));

            simIo.IoOverrideEnable(gear);
            simIo.IoOverrideSetValue(gear, 5);
            Console.WriteLine("Out.Gear with override 5 enabled reads " + BitConverter.ToInt32(simIo.IoRead(gear), 0));
            simIo.IoOverrideDisable(gear);
            Console.WriteLine("Out.Gear with override disabled reads " + BitConverter.ToInt32(simIo.IoRead(gear), 0));

            string inclFile = Path.Combine(Path.GetTempPath(), "SimIoIncl.txt");
            string exclFile = Path.Combine(Path.GetTempPath(), "SimIoExcl.txt");
            string timeLogFile = Path.Combine(Path.GetTempPath(), "SimIoTimeLog.txt");
            // Ports named "Speed", and Out.Gear by name.
            simIo.IoLogIncl(inclFile, "Speed", new List<string> { "Out.Gear" });
            // Ports named "Out" but Out.Gear.
            simIo.IoLogExcl(exclFile, "Out", new List<string> { "Out.Gear" });

            simIo.IoStartTimeLog(timeLogFile, new List<string> { "Out.Speed", "Out.Gear" }, true);
            Thread.Sleep(300);
            simIo.IoWrite(speed, 90);
            Thread.Sleep(300);
            simIo.IoStopTimeLog();
            // The logging thread closes its file when it leaves its loop.
            Thread.Sleep(100);
            simIo.IoDisconnectAll();

            foreach (string file in new[] { inclFile, exclFile, timeLogFile })
                Console.WriteLine(file + ":" + Environment.NewLine + File.ReadAllText(file));
        }
    }
}
