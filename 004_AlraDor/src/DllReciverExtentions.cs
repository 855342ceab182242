/*
 * Reads six doubles from a named shared memory block and stores them as the detection area that
 * BridgeHandler exposes. The extension method opens or creates the mapping, reads each value at
 * its fixed byte offset, truncates it to int and replaces the stored area in one assignment.
 * Errors go to the console, and the previous area then stays in place.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using AlraDor;

public static class DllReciverExtentions
{
    /// <summary>
    /// Obtains Memory Mapped File data.
    /// </summary>
    public static void UpdateBridgeDetectionArea(this HiBridge bridge)
    {
        try
        {
            // CreateOrOpen does not fail when no mapping exists yet; it creates a new one, so the
            // reads below still succeed.
            using (MemoryMappedFile mmfFile = MemoryMappedFile.CreateOrOpen(UniNormeTixBridge.MMF_NAME, UniNormeTixBridge.LENGTH))
            {
                using (MemoryMappedViewAccessor accessor = mmfFile.CreateViewAccessor())
                {
                    double width = accessor.ReadDouble(UniNormeTixBridge.OFFSET_WIDTH);
                    double height = accessor.ReadDouble(UniNormeTixBridge.OFFSET_HEIGHT);
                    double startWidth = accessor.ReadDouble(UniNormeTixBridge.OFFSET_STARTWIDTH);
                    double startHeight = accessor.ReadDouble(UniNormeTixBridge.OFFSET_STARTHEIGHT);
                    double totalWidth = accessor.ReadDouble(UniNormeTixBridge.OFFSET_TOTALWIDTH);
                    double totalHeight = accessor.ReadDouble(UniNormeTixBridge.OFFSET_TOTALHEIGHT);

                    // Each (int) cast truncates toward zero, so 1919.7 becomes 1919.
                    BridgeHandler.SetDetectionArea(new LTSDetectionArea
                    {
                        Width = (int)width,
                        Height = (int)height,
                        StartWidth = (int)startWidth,
                        StartHeight = (int)startHeight,
                        TotalWidth = (int)totalWidth,
                        TotalHeight = (int)totalHeight
                    });
                }
            }


        }
        catch (Exception ex)
        {
            Console.WriteLine("GetBridgedData Error: " + ex.Message);
        }
    }
    /// <summary>
    /// The mapping's name, its size in bytes and the byte offset of each double; the last value
    /// ends at byte 1008, inside the 2000-byte length.
    /// </summary>
    private static class UniNormeTixBridge
    {
        #region Precise Memory Access Parameters
        public const long OFFSET = 0;
        public const long LENGTH = 2000;
        public const string MMF_NAME = "UNT{9D303CC4-A646-45BC-A9F3-CBBBAE6379CF}LTS";

        /// <summary>
        /// HSR Width Detection.
        /// </summary>
        public const long OFFSET_WIDTH = 500;
        public const long OFFSET_HEIGHT = 600;
        public const long OFFSET_STARTWIDTH = 700;
        public const long OFFSET_STARTHEIGHT = 800;
        public const long OFFSET_TOTALWIDTH = 900;
        public const long OFFSET_TOTALHEIGHT = 1000;
        #endregion
    }
}
