namespace TCSimIo
{
    //Klass för simIO funktionalitet
    //Vi försöker skapa stora funktioner där vi kombinerar de små funktionerna från v4 
    //istället för att göra en motsvarande STL funktion per biblioteksfunktion.
    public class SimIo
    {
        /// <summary>
        /// The port object is created once in the constructor, and every call in this class goes
        /// through it.
        /// </summary>
        private CrossControl.CCSimTech.SimIoPort simIoPort;
        /// <summary>
        /// A handle returned by IoConnect is an index into this array. The array only grows, so a
        /// handle stays valid until the instance is discarded, even after IoDisconnectAll.
        /// </summary>
        private CrossControl.CCSimTech.IOHandle[] handleArr;
        private CrossControl.CCSimTech.IoInfo ioInfo;
        private LogIo logIo;
        /// <summary>
        /// This is the byte length used by every method without a size parameter. It matches the 4
        /// bytes of an int from BitConverter.GetBytes.
        /// </summary>
        private const int DEFAULTLENGTH = 4;


        
        
        public SimIo()
        {
            //Initierar komponenter och variabler.
            simIoPort = new CrossControl.CCSimTech.SimIoPort();
            // The array starts empty so the first handle handed out is 0.
            handleArr = new CrossControl.CCSimTech.IOHandle [0];
        }


        public System.Collections.Generic.List<byte> NewDataList
        {
            // Every read returns a new empty list, so callers can fill it without sharing state.
            get { return new System.Collections.Generic.List<byte> {};}
        }


        public System.Collections.Generic.List<string> NewIoPortSel
        {
            get { return new System.Collections.Generic.List<string> {};}
        }

        //Skapar koppling till IO.
        public int IoConnect(string name)
        {
            // The new handle is the current array length. Connecting three ports gives handles 0,
            // 1 and 2.
            int handle = handleArr.Length;
            System.Array.Resize(ref handleArr, handle+1);
            // The port is connected with a length of 4 bytes. Use IoConnectSpecSize for signals of
            // another width.
            handleArr[handle] = simIoPort.IoConnect(name,DEFAULTLENGTH);

            return handle;
        }


        //Skapar koppling till IO med oberoende av default längden 4 byte.
        public int IoConnectSpecSize(string name, int size)
        {
            // Handles are numbered the same way as in IoConnect, so the two methods share one
            // handle sequence.
            int handle = handleArr.Length;
            System.Array.Resize(ref handleArr, handle+1);
            handleArr[handle] = simIoPort.IoConnect(name,size);

            return handle;

        }
        
        
        //Stänger ner alla IO-connections från STL-paketet.
        public void IoDisconnectAll()
        {
            simIoPort.IoDisconnectAll();
        }
        
        
        //Hämtar om IO är i användning.
        public bool IoGetInUseInfo(int index)
        {
            // A fresh IoInfo is filled on every call. The ioInfo field always holds the result of
            // the latest query.
            this.ioInfo = new CrossControl.CCSimTech.IoInfo ();
        	simIoPort.IoGetInfo(index, ref ioInfo);
            
            return ioInfo.inUse;
        }


        //Hämtar information om IO är i användning. Innehåller samma information som funktionen IoGetInUseInfo i STL-paketet SimIoPort.
        public bool IoGetInUseInformation(int index)
        {
            // The name buffer is 256 characters. Only the inUse output is returned.
            System.Text.StringBuilder nameBuffer = new System.Text.StringBuilder(256);
			int size = 0;
			bool inUse = false;
			
            simIoPort.IoGetInformation(index, nameBuffer, 256, ref size, ref inUse);
            
            return inUse;
            
        }


        //Hämtar namn på IO-port för ett visst index.
        public string IoGetNameInfo(int index)
        {
            this.ioInfo = new CrossControl.CCSimTech.IoInfo ();
            simIoPort.IoGetInfo(index, ref ioInfo);
            
            return ioInfo.name;

        }


        //Hämtar information om namn på IO-port för ett visst index. Innehåller samma information som funktionen IoGetInfo i STL-paketet SimIoPort.
        public string IoGetNameInformation(int index, uint nameBufferLength)
        {
            // The buffer capacity and the length passed to the port are the same value.
            // IoGetNameLength can supply it.
            System.Text.StringBuilder nameBuffer = new System.Text.StringBuilder((int)nameBufferLength);
			int size = 0;
			bool inUse = false;
			
            simIoPort.IoGetInformation(index, nameBuffer, nameBufferLength, ref size, ref inUse); 
            
            return nameBuffer.ToString();
        }


        //Motsvarande STL.
        public int IoGetNumEntries()
        {
            return simIoPort.IoGetNumEntries();
        }
        
        
        //Motsvarande STL.
        public uint IoGetNameLength(int index)
        {
            return simIoPort.IoGetNameLength(index);
        }

        
        //Hämtar längden för IO i ett visst index gjort av informationsstruktur.
        public int IoGetSizeInfo(int index)
        {
            this.ioInfo = new CrossControl.CCSimTech.IoInfo ();
            simIoPort.IoGetInfo(index, ref ioInfo);
            
            return ioInfo.size;
        }


        //Hämtar längden för IO i ett visst index. Innehåller samma information som funktionen IoGetInfo i STL-paketet SimIoPort.
        public int IoGetSizeInformation(int index)
        {
            // The name buffer is 256 characters here as well, but only the size output is
            // returned.
            System.Text.StringBuilder nameBuffer = new System.Text.StringBuilder(256);
			int size = 0;
			bool inUse = false;
			
            simIoPort.IoGetInformation(index, nameBuffer, 256, ref size, ref inUse);
            
            return size;
        }


        //Överskriver override state från ett värde uppsatt av STL-paket till disable.
        public void IoOverrideDisable(int handle)
        {
            // The int handle is translated through handleArr. A handle not obtained from this
            // instance throws IndexOutOfRangeException.
            simIoPort.IoOverrideDisable(handleArr[handle]);
        }
        
        
        //Överskriver override state från ett värde uppsatt av STL-paket till enable.
        public void IoOverrideEnable(int handle)
        {
            simIoPort.IoOverrideEnable(handleArr[handle]);
        }


        //Hämtar overridevärdet för IO med handle. Default längd 4.
        public byte [] IoOverrideGetValue(int handle)
        {
            // The result array always has 4 bytes, whatever the connected size is.
            byte [] valueArr = new byte[DEFAULTLENGTH];
            simIoPort.IoOverrideGetValue(handleArr[handle], valueArr, DEFAULTLENGTH );
            return valueArr;
        }


        //Hämtar overridevärdet för IO med handle med specifik längd.
        public byte [] IoOverrideGetValueSpecSize(int handle, int size)
        {
            byte [] valueArr = new byte[size];
            simIoPort.IoOverrideGetValue(handleArr[handle], valueArr, size);
            return valueArr;
        }


        //Hämtar om IO med handle med override.
        public bool IoOverrideIsEnabled(int handle)
        {
            long check = simIoPort.IoOverrideIsEnabled(handleArr [handle]);
            // Only a return value of exactly 1 counts as enabled. Any other value returns false.
            if(check==1)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        //Sätter overridevärdet till IO med handle. Default längd 4.
        public void IoOverrideSetValue(int handle, int value)
        {
            // GetBytes gives 4 bytes in the machine's byte order, which is little-endian on x86.
            // For example, 258 becomes 02 01 00 00.
            var valueArr = System.BitConverter.GetBytes(value);
            
            simIoPort.IoOverrideSetValue(handleArr[handle], valueArr, DEFAULTLENGTH);
        }


        //Sätter overridevärdet till IO med handle med specifik längd.
        public void IoOverrideSetValueSpecSize(int handle, System.Collections.Generic.List<byte> dataList, int size)
        {
            // The size argument, not the list length, tells the port how many bytes to use. The
            // caller keeps the two consistent.
            var valueArr = dataList.ToArray();
            simIoPort.IoOverrideSetValue(handleArr[handle], valueArr, size);
            
        }


        //Hämtar värdet på IO med handle. Default längd 4.
        public byte [] IoRead(int handle)
        {
            byte [] ioValueArr = new byte[DEFAULTLENGTH];
            // The 4-byte buffer is passed by ref, so the port may replace the array that is
            // returned.
            simIoPort.IoRead(handleArr[handle], ref ioValueArr, DEFAULTLENGTH);
            
            return ioValueArr;
        }


        //Hämtar värdet på IO med handle med specifik längd.
        public byte [] IoReadSpecSize(int handle, int size)
        {
            byte [] ioValueArr = new byte[size];
            simIoPort.IoRead(handleArr[handle], ref ioValueArr, size);
            
            return ioValueArr;
        }


        //Skriver värdet på IO med handle. Default längd 4.
        public void IoWrite(int handle, int value)
        {
            // Exactly 4 bytes are written, so the target should have been connected with the
            // default length.
            var valueArr = System.BitConverter.GetBytes(value);
            
            simIoPort.IoWrite(handleArr[handle], valueArr, DEFAULTLENGTH);
            
        }


        //Skriver värdet på IO med handle. Specifik längd.
        public void IoWriteSpecSize(int handle, System.Collections.Generic.List<byte> dataList, int size)
        {
            var valueArr = dataList.ToArray();
            simIoPort.IoWrite(handleArr[handle], valueArr, size);
            
        }
        
        //Loggar ut exkluderade IOs till textfilen, som har sökväg via variabeln filePath.
        //Namnet innehåller NameId.
        public void IoLogExcl(string filePath, string nameId, System.Collections.Generic.List<string> ioPortSel)
        {
            //Radera filen om den redan finns.
            if(System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            //Börjar skriva ner i filen.
            System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo> ioInfoList = ListAllIoPorts();

            // A port is kept when its name contains nameId, and then removed again if it is listed
            // in ioPortSel. With nameId "Out" and ioPortSel {"Out2"}, Out1 is written and Out2 is
            // skipped.
            System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo> resultList 
                = new System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo>();
            foreach (CrossControl.CCSimTech.IoInfo ioPort in ioInfoList)
            {
                if (ioPort.name.Contains(nameId))
                {
                    resultList.Add(ioPort);
                }
                
                // Remove uses the struct's value equality and finds the entry just added. It does
                // nothing when the entry was not added.
                if (ioPortSel.Contains(ioPort.name))
                {
                    resultList.Remove(ioPort);
                }
            }
            
            ioInfoList = resultList;
            
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath))
            {
                int length = ioInfoList.Count;
                for (int i = 0; i < length; i++)
                {
                    // Every listed port gets a new connection of its reported size on each call.
                    // These connections are not stored in handleArr.
                    CrossControl.CCSimTech.IOHandle handle = simIoPort.IoConnect(ioInfoList[i].name, ioInfoList[i].size);
                    byte[] ioRead = new byte[System.Math.Max(ioInfoList[i].size, DEFAULTLENGTH)];
                    simIoPort.IoRead(handle, ref ioRead, ioInfoList[i].size);
                    // ToInt32 reads the first 4 bytes. A port smaller than 4 bytes fills only the
                    // low bytes of the buffer, and bytes beyond the fourth are not shown.
                    sw.WriteLine(" Name: {0}Value: {1}",ioInfoList[i].name.PadRight(35), System.BitConverter.ToInt32(ioRead, 0));
                }
                sw.Close();
            }
        
        }


        //Loggar ut inkluderade IOs till text filen, som har sökväg via variabeln filePath.
        //Namnet innehåller NameId.
        public void IoLogIncl(string filePath, string nameId, System.Collections.Generic.List<string> ioPortSel)
        {
            //Radera filen om den redan finns.
            if(System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            //Börjar skriva ner i filen.
            System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo> ioInfoList = ListAllIoPorts();

            System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo> resultList = new System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo>();
            foreach (CrossControl.CCSimTech.IoInfo ioPort in ioInfoList)
            {
                // A port is written when it is listed in ioPortSel or its name contains nameId.
                // The else branch keeps it from being added twice.
                if (ioPortSel.Contains(ioPort.name))
                {
                    resultList.Add(ioPort);
                }
                else if (ioPort.name.Contains(nameId))
                {
                    resultList.Add(ioPort);
                }
            }
            
            ioInfoList = resultList;
            

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath))
            {
                int length = ioInfoList.Count;
                for (int i = 0; i < length; i++)
                {
                    CrossControl.CCSimTech.IOHandle handle = simIoPort.IoConnect(ioInfoList[i].name, ioInfoList[i].size);
                    byte[] ioRead = new byte[System.Math.Max(ioInfoList[i].size, DEFAULTLENGTH)];
                    simIoPort.IoRead(handle, ref ioRead, ioInfoList[i].size);
                    sw.WriteLine(" Name: {0}Value: {1}",ioInfoList[i].name.PadRight(35), System.BitConverter.ToInt32(ioRead, 0));
                }
                sw.Close();
            }
        }


        //Loggar alla IO-portar i en lista med namn, längd och används.
        private System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo> ListAllIoPorts()
        {
            // The ports are indexed from 0 up to one less than the count.
            int ioLength = simIoPort.IoGetNumEntries();

            System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo> ioInfoList = 
                new System.Collections.Generic.List<CrossControl.CCSimTech.IoInfo>();
            
            for (int i = 0; i < ioLength; i++)
            {
                CrossControl.CCSimTech.IoInfo logInfo = new CrossControl.CCSimTech.IoInfo();
                simIoPort.IoGetInfo(i, ref logInfo);
            
                ioInfoList.Add(logInfo);
            }
            return ioInfoList;
        }


        //Skapar LogIo och startar loggnings tråd.
        public void IoStartTimeLog(string filePath, System.Collections.Generic.List<string> ioPortSel, bool logTime)
        {
            // Each call creates a new LogIo. A logger started earlier is stopped first, as
            // IoStopTimeLog only reaches the latest one.
            if (logIo != null)
                logIo.Log=false;
            logIo = new LogIo(ioPortSel, filePath, logTime);
            logIo.Log=true;
            // The thread runs until IoStopTimeLog clears the flag. The file is closed only when
            // IoLog leaves its loop.
            System.Threading.Thread loggThread = new System.Threading.Thread(logIo.IoLog);
            loggThread.Start ();
        }
        
        
        //Pausar loggning från start med IoStartTimeLog.
        public void  IoStopTimeLog()
        {
            // This throws NullReferenceException if IoStartTimeLog has not been called first.
            logIo.Log=false;
        }
    }
}
