/*
 * Shares frame hit points, detection-area dimensions, a licence string and a start code between
 * processes through a named 2000-byte memory-mapped file at fixed byte offsets. A writer calls
 * OpenBridge once to hold a read-write view, then uses the Send methods. The instance Get methods
 * read through that same view, so OpenBridge must be called before them. The static GetBridgedData
 * and GetSizeKoef open the default-named mapping themselves on each call, so a reader needs no
 * instance. HitPoint carries one decoded point.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace AlraDor
{
    public class HiBridge
    {
        public const long OFFSET = 0;

        public const string MMF_NAME = "UNT{9D303CC4-A646-45BC-A9F3-CBBBAE6379CF}LTS";
        public const long LENGTH = 2000;

        /// <summary>
        /// Each area value is an 8-byte double at its own offset; the Send and read code must agree
        /// on these offsets.
        /// </summary>
        public const long OFFSET_WIDTH = 500;
        public const long OFFSET_HEIGHT = 600;

        public const long OFFSET_STARTWIDTH = 700;
        public const long OFFSET_STARTHEIGHT = 800;

        public const long OFFSET_TOTALWIDTH = 900;
        public const long OFFSET_TOTALHEIGHT = 1000;

        /// <summary>
        /// Holds a 2-byte length followed by ASCII bytes; because the next field starts at 1150, a
        /// string of up to 48 bytes fits before it.
        /// </summary>
        public const long OFFSET_LICENCE = 1100;


        public const long OFFSET_STARTINFO = 1150;



        MemoryMappedFile mMMFSender;
        MemoryMappedViewAccessor mMMFAccessor;

        public void OpenBridge()
        {
            this.OpenBridge(MMF_NAME);
        }

        public void OpenBridge(string mmfName)
        {
            mMMFSender = MemoryMappedFile.CreateOrOpen(mmfName, LENGTH, MemoryMappedFileAccess.ReadWrite);
            // A size of 0 maps the view from OFFSET to the end of the mapping.
            mMMFAccessor = mMMFSender.CreateViewAccessor(OFFSET, 0);
        }

        public void CloseBridge()
        {
            // The null checks let CloseBridge run, including from the finalizer, when OpenBridge
            // was never called; the view is disposed before the file that backs it.
            if (this.mMMFAccessor != null)
            {
                mMMFAccessor.Dispose();
            }
            if (this.mMMFSender != null)
            {
                mMMFSender.Dispose();
            }
        }

        /// <summary>
        /// xSize and ySize go to 500 and 600, which GetSizeKoef reads back as the total width and
        /// height; the start and end corners go to 700 through 1000.
        /// </summary>
        public void SendDetectionArea(double xSize, double ySize, double xStart, double yStart, double xEnd, double yEnd)
        {
            this.mMMFAccessor.Write(OFFSET_WIDTH, xSize);
            this.mMMFAccessor.Write(OFFSET_HEIGHT, ySize);

            this.mMMFAccessor.Write(OFFSET_STARTWIDTH, xStart);
            this.mMMFAccessor.Write(OFFSET_STARTHEIGHT, yStart);

            this.mMMFAccessor.Write(OFFSET_TOTALWIDTH, xEnd);
            this.mMMFAccessor.Write(OFFSET_TOTALHEIGHT, yEnd);
        }

        /// <summary>
        /// Get last point data
        /// </summary>
        public static HitPoint GetBridgedData()
        {
            try
            {
                HitPoint result = null;
                using (var mmf = MemoryMappedFile.CreateOrOpen(MMF_NAME, LENGTH))
                {
                    using (var accessor = mmf.CreateViewAccessor())
                    {
                        // Reads the layout written by SendData: an Int64 frame id at byte 1, then
                        // doubles x and y at 100 and 200.
                        long frameID = accessor.ReadInt64(1);
                        double x = accessor.ReadDouble(100);
                        double y = accessor.ReadDouble(200);
                        result = new HitPoint(frameID, x, y, 0, 0);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetBridgedData Error: {ex.Message}");
                // Any failure to open or read gives null, so callers must check the result before
                // using it.
                return null;
            }
        }

        public void SendLicenceInfo()
        {
            string id = "0000ABCDEF";
            byte[] data = System.Text.Encoding.ASCII.GetBytes(id);
            // The UInt16 length prefix sits at 1100 and the bytes follow from 1102; the
            // 10-character id fills 1102 through 1111.
            this.mMMFAccessor.Write(OFFSET_LICENCE, (UInt16)(data.Length));
            mMMFAccessor.WriteArray(OFFSET_LICENCE + 2, data, 0, data.Length);
        }
        public string GetLicenceInfo()
        {
            try
            {
                // Uses whatever length prefix is stored; a length of 0 gives an empty string.
                UInt16 len = this.mMMFAccessor.ReadUInt16(OFFSET_LICENCE);
                byte[] data = new byte[len];
                mMMFAccessor.ReadArray(OFFSET_LICENCE + 2, data, 0, data.Length);
                return System.Text.Encoding.ASCII.GetString(data);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetBridgedData Error: {ex.Message}");
                return null;
            }
        }

        public void SendModuleStartInfo(int code)
        {
            // Stored as a 4-byte Int32 at 1150 and read back by GetModuleStartInfo.
            this.mMMFAccessor.Write(OFFSET_STARTINFO, code);
        }
        public int GetModuleStartInfo()
        {
            int code = this.mMMFAccessor.ReadInt32(OFFSET_STARTINFO);
            return code;
        }

        public void SendData(long idFrame, double x, double y, int timeStamp = 0)
        {
            mMMFAccessor.Write(1, idFrame);

            mMMFAccessor.Write(100, x);
            mMMFAccessor.Write(200, y);
            // timeStamp is written as a 4-byte int, after the x and y doubles.
            mMMFAccessor.Write(300, timeStamp);

        }

        /// <summary>
        /// Gives scale factors from the caller's size to the shared width and height: a stored
        /// width of 1920 with xSize 960 gives xKoef 2. If the mapping can't be read, both factors
        /// stay 1.0.
        /// </summary>
        public static void GetSizeKoef(float xSize, float ySize, out float xKoef, out float yKoef)
        {
            xKoef = 1.0f;
            yKoef = 1.0f;


           
            try
            {
                using (var mmf = MemoryMappedFile.CreateOrOpen(MMF_NAME, LENGTH))
                {
                    using (var accessor = mmf.CreateViewAccessor())
                    {
                        double totalWidth = accessor.ReadDouble(OFFSET_WIDTH);
                        double totalHeight = accessor.ReadDouble(OFFSET_HEIGHT);

                        xKoef =  ((float)totalWidth / xSize);
                        yKoef =  ((float)totalHeight / ySize);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetBridgedData Error: {ex.Message}");
            }
        }



        ~HiBridge()
        {
            this.CloseBridge();
        }
    }
    public class HitPoint
    {
        public float X { get; set; }
        public float Y { get; set; }
        public long ProcTime { get; set; }

        public long TimeStamp { get; }
        public long FrameId { get; set; }

        /// <summary>
        /// The doubles are narrowed to float for X and Y, and TimeStamp can only be set here.
        /// </summary>
        public HitPoint(long frameID, double x, double y, long ms,long timeStamp)
        {
            this.FrameId = frameID;
            this.X = (float)x;
            this.Y = (float)y;
            this.ProcTime = ms;
            this.TimeStamp = timeStamp;
        }


    }

}
