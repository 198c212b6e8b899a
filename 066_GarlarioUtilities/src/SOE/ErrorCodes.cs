using System;


namespace Garlario.Utilities.SOE
{
    /// <summary>
    /// Flags, so several pipetting errors can be ORed into one value.
    /// </summary>
    [Serializable, Flags()]
    public enum ErrorCodes
    {
        None = 0,
         
        LiquidError = 1 << 0,       // = 1
        ClotError = 1 << 1,         // = 2
        ManBarcode = 1 << 2,        // = 4
        TimerError = 1 << 3,        // = 8
        DiluterError = 1 << 4,      // = 16
        PipettingAir = 1 << 5,      // = 32
        GoneToZMax = 1 << 6,        // = 64
        PipettingNothing = 1 << 7,  // = 128
        LACLiquidError = 1 << 8,    //added for LAC some liquid error was found = 256
        LACMeasurementError = 1 << 9, //added for LAC during measurement no liquid was sensed = 512
        LACExecuted = 1 << 10,      // = 1024
        PipDone = 1 << 11,          // = 2048

        // New allocated error codes
        SecondDetectWrong = 1 << 12,  // = 4096
    }
}
