// Stand-in for the simulator's IO port library (CrossControl.CCSimTech), which can't be had here.
// It holds one table of named ports for every SimIoPort in the process, with only the members
// that TCSimIo calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace CrossControl.CCSimTech
{
    public struct IoInfo
    {
        public string name;
        public int size;
        public bool inUse;
    }

    /// <summary>
    /// A handle is the port itself, so every connection to one name shares its values.
    /// </summary>
    public class IOHandle
    {
        internal string name;
        internal byte[] value;
        internal byte[] overrideValue;
        internal bool overrideEnabled;
        internal bool inUse;
    }

    public class SimIoPort
    {
        // Ports in the order they were added; the position is the port's index.
        private static readonly List<IOHandle> ports = new List<IOHandle>();

        public IOHandle IoConnect(string name, int size)
        {
            lock (ports)
            {
                IOHandle port = ports.Find(p => p.name == name);
                if (port == null)
                {
                    port = new IOHandle { name = name, value = new byte[size], overrideValue = new byte[size] };
                    ports.Add(port);
                }
                port.inUse = true;
                return port;
            }
        }

        public void IoDisconnectAll()
        {
            lock (ports)
                ports.ForEach(p => p.inUse = false);
        }

        public int IoGetNumEntries()
        {
            lock (ports)
                return ports.Count;
        }

        public void IoGetInfo(int index, ref IoInfo info)
        {
            lock (ports)
                info = new IoInfo { name = ports[index].name, size = ports[index].value.Length, inUse = ports[index].inUse };
        }

        public void IoGetInformation(int index, StringBuilder name, uint length, ref int size, ref bool inUse)
        {
            IoInfo info = new IoInfo();
            IoGetInfo(index, ref info);
            name.Append(info.name, 0, Math.Min(info.name.Length, (int)length));
            size = info.size;
            inUse = info.inUse;
        }

        public uint IoGetNameLength(int index)
        {
            lock (ports)
                return (uint)ports[index].name.Length;
        }

        public void IoRead(IOHandle handle, ref byte[] data, int size)
        {
            lock (ports)
                Copy(handle.overrideEnabled ? handle.overrideValue : handle.value, data, size);
        }

        public void IoWrite(IOHandle handle, byte[] data, int size)
        {
            lock (ports)
                Copy(data, handle.value, size);
        }

        public void IoOverrideEnable(IOHandle handle)
        {
            lock (ports)
                handle.overrideEnabled = true;
        }

        public void IoOverrideDisable(IOHandle handle)
        {
            lock (ports)
                handle.overrideEnabled = false;
        }

        public int IoOverrideIsEnabled(IOHandle handle)
        {
            lock (ports)
                return handle.overrideEnabled ? 1 : 0;
        }

        public void IoOverrideSetValue(IOHandle handle, byte[] data, int size)
        {
            lock (ports)
                Copy(data, handle.overrideValue, size);
        }

        public void IoOverrideGetValue(IOHandle handle, byte[] data, int size)
        {
            lock (ports)
                Copy(handle.overrideValue, data, size);
        }

        // At most size bytes are copied, and never more than either array holds.
        private static void Copy(byte[] from, byte[] to, int size)
        {
            Array.Copy(from, to, Math.Min(size, Math.Min(from.Length, to.Length)));
        }
    }
}
