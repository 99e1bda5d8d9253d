/*
 * Logs the values of a chosen list of simulated IO ports to a text file. It writes each port once,
 * then adds a line whenever a port's value changes. IoLog connects each name through its own SimIo
 * and finds each port's size by scanning port names. It then reads a first snapshot and polls
 * about every 10 ms while the log flag stays true. The flag is set through the write-only Log
 * property, so the thread that starts IoLog can end the loop. With time logging, each change line
 * carries the milliseconds since IoLog began.
 */
namespace TCSimIo
{
    public class LogIo
    {
        /// <summary>
        /// Port names; position i lines up with the handle, size and value lists built from it.
        /// </summary>
        private System.Collections.Generic.List<string> ioPortSel;
        private int numOfPorts;
        private bool log;
        private string filePath;
        private bool logTime;
        /// <summary>
        /// A SimIo of its own, so the handles returned by IoConnect count from 0 in this instance's
        /// handle array.
        /// </summary>
        private SimIo simIo = new SimIo();
        private Microsoft.VisualBasic.Devices.Clock clock = new Microsoft.VisualBasic.Devices.Clock();
        
        
        public LogIo(System.Collections.Generic.List<string> selList, string file, bool logTime)
        {
            ioPortSel = selList;
            // Every loop uses this count taken at construction, not the list's later Count.
            numOfPorts = selList.Count;
            this.filePath = file;
            this.logTime = logTime;
        }

        
        public bool Log
        {
            set{log = value;}
        }
        
        /// <summary>
        /// Returns one handle per selected name, in list order; with this fresh SimIo that is 0, 1,
        /// 2 and so on.
        /// </summary>
        private System.Collections.Generic.List<int> IoConnect()
        {
            System.Collections.Generic.List<int> handles = new System.Collections.Generic.List<int> ();
            for (int i = 0; i < numOfPorts; i++)
            {
                handles.Add(simIo.IoConnect (ioPortSel[i]));
            }
            return handles;
        }

        
        //Skapar en lista med alla IO som har sökta namn och sätter in i lista med storlek som redan finns.
        private System.Collections.Generic.List<int> IoGetSizeInfo()
        {
            System.Collections.Generic.List<int> sizes = new System.Collections.Generic.List<int>();
            for (int i = 0; i < numOfPorts; i++)
            {
                // Handles from IoConnect are not port indexes: IoGetInfo takes the index of the
                // port with the selected name.
                int index = 0;
                // Linear scan from index 0; if the name sits at index 3, names 0 to 3 are fetched.
                while (simIo.IoGetNameInfo (index) != ioPortSel[i])
                    index++;
                sizes.Add(simIo.IoGetSizeInfo (index));
            }
            return sizes;
        }
        
        
        //Skapar en lista med alla värden av IO som har sökta namn 
        //och sätter in i lista med strukturer som innehåller aktuella värden.
        private System.Collections.Generic.List<byte[]> IoReadSpecSize(System.Collections.Generic.List<int> handle,
                                                                       System.Collections.Generic.List<int> size)
        {
            System.Collections.Generic.List<byte[]> valueList = new System.Collections.Generic.List<byte[]>();
            
            for (int i = 0; i < numOfPorts; i++)
            {
                // ToInt32 reads 4 bytes, so the value of a smaller port is padded with zeros.
                byte[] ioValue = simIo.IoReadSpecSize (handle[i], size[i]);
                // A 1-byte port gives a 4-byte array whose last three bytes are zero; an 8-byte
                // port keeps all 8 bytes.
                System.Array.Resize(ref ioValue, System.Math.Max(size[i], 4));
                valueList.Add(ioValue);
            }
            return valueList;
        }
        
        
        //Startar loggningen av IO.
        public void  IoLog()
        {
            
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath))
            {
                
                System.Collections.Generic.List<int> handle = IoConnect();
                System.Collections.Generic.List<int> size = IoGetSizeInfo();
                System.Collections.Generic.List<byte[]> value = IoReadSpecSize(handle, size);
                // Start time in milliseconds; every Time field is present minus past.
                int past = clock.TickCount;

                
                //Utan tid för värdeändring.
                if (!logTime)
                {
                    for (int i = 0; i < numOfPorts; i++)
                    {
                        // The name is padded to 32 characters so the values line up in a column.
                        sw.WriteLine(" Name: {0}Value: {1}", ioPortSel[i].PadRight(32), 
                                     System.BitConverter.ToInt32(value[i], 0));
                    }
                }
                else
                //Med tid för värdeändring.
                {
                    for (int i = 0; i < numOfPorts; i++)
                    {
                        // The first snapshot is always logged with time 0.
                        sw.WriteLine(" Name: {0}Value: {1}Time: {2} ms", ioPortSel[i].PadRight(32), 
                                     System.BitConverter.ToInt32(value[i], 0).ToString().PadRight(10), 0);
                    }
                }
                
                
                
                
                // The flag is tested once per pass, so a stop takes effect after the current pass.
                while (log)
                {
                    int present = clock.TickCount;

                    System.Collections.Generic.List<byte[]> cmpListIo = IoReadSpecSize(handle, size);
                    
                    
                    // Only the first 4 bytes are compared, so a change past the fourth byte writes
                    // no line.
                    for (int i = 0; i < numOfPorts; i++)
                    {
                        //Kollar om det är någon diff plats i listorna.
                        if ((System.BitConverter.ToInt32 (value[i], 0)) != 
                            (System.BitConverter.ToInt32 (cmpListIo[i], 0)))
                        {
                            // Keeps the new value so that the same change is logged only once.
                            value[i] = cmpListIo[i];
                            if (!logTime)
                            {
                                sw.WriteLine(" Name: {0}Value: {1}", ioPortSel[i].PadRight(32), 
                                             System.BitConverter.ToInt32(cmpListIo[i], 0));
                            }
                            else
                            {
                                sw.WriteLine(" Name: {0}Value: {1}Time: {2} ms", ioPortSel[i].PadRight(32), 
                                                System.BitConverter.ToInt32(cmpListIo[i], 0).ToString().PadRight(10), 
                                                (present-past));
                            }
                        }
                    }
                    // A value that changes and reverts within this pause is never logged.
                    System.Threading.Thread.Sleep (10);
                }
                sw.Close ();
            }
            
        }
    }
}
