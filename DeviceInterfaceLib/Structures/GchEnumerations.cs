/*
 * Defines the device's byte- and int-coded values for tracker status, tracking state steps,
 * request kinds, strobe bit flags, tracking modes and sensor analog gain steps.
 */
using System;
using DeviceInterfaceLib.Constants;

namespace DeviceInterfaceLib.Structures
{
    /// <summary>
    /// Values count up from 0 for LOOKING to 7 for AWAKE in the order listed.
    /// </summary>
    public enum TrackerStateType : byte
    {
        TRACKER_STATUS_LOOKING = 0,
        TRACKER_STATUS_FOUND_NOT_LOCKED,
        TRACKER_STATUS_LOCKED,
        TRACKER_STATUS_TRACKING_BALL,
        TRACKER_STATUS_STARTED,
        TRACKER_STATUS_STOPPED,
        TRACKER_STATUS_SLEEPING,
        TRACKER_STATUS_AWAKE
    };

    public enum eTrackSTATE
    {
        TS_DISABLED = 0,
        TS_LOOK_FOR_BALL,
        TS_BALL_PLACEMENT,
        TS_ESTABLISH_LAUNCH_TEMPLATE,
        TS_VERIFY_BALL,
        TS_START_TRACKING_ISR,
        TS_WAITING_FOR_LAUNCH,
        TS_ALIGNMENT_STICK,
        TS_ERROR
    };

    public enum RequestType
    {
        Handedness,         // 0
        Ping,               // 1
        LastShot,           // 2
        Version,            // 3
        Altimeter,          // 4
        Info,               // 5
        Signature,          // 6
        Unlock,             // 7
        HittingZone,        // 8
        SetPuttingMode,     // 9
        GetPuttingMode,     //10
        SetClubMode,        //11
        SetTrackingMode,    //12
        GetTrackingMode     //13
    };



    /// <summary>
    /// Single strobes each take one bit, so several can be combined with bitwise OR.
    /// </summary>
    [Flags]
    public enum GchStrobeType : byte
    {
        None = 0,
        LeftInboard = 1 << 0,
        LeftArea = 1 << 1,
        LeftOutboard = 1 << 2,
        RightInboard = 1 << 3,
        RightArea = 1 << 4,
        RightOutboard = 1 << 5,
        Brd1Led1_HighAmp = 1 << 6,
        Brd2Led1_HighAmp = 1 << 7,
        /// <summary>
        /// Brd3Led2_HighAmp is 1 | 64 = 65 and Brd4Led2_HighAmp is 1 | 128 = 129. Both include the
        /// LeftInboard bit, so HasFlag(LeftInboard) is true for them too.
        /// </summary>
        Brd3Led2_HighAmp = LeftInboard | Brd1Led1_HighAmp,
        Brd4Led2_HighAmp = LeftInboard | Brd2Led1_HighAmp
    };

    public enum TrackingMode: byte
    {
        Golf = 0,
        Soccer,
        BiDirectionalSoccer,
        /// <summary>
        /// NotSupported takes the value 3, after the three real modes.
        /// </summary>
        NotSupported
    }

    public enum GchSensorAnalogGain
    {
        /// <summary>
        /// The gain steps are numbered 0 to 10 in the order listed.
        /// </summary>
        Gain_1_00 = 0,
        Gain_1_14,
        Gain_1_33,
        Gain_1_60,
        Gain_2_00,
        Gain_2_29,
        Gain_2_67,
        Gain_3_20,
        Gain_4_00,
        Gain_5_33,
        Gain_8_00
    }
}
