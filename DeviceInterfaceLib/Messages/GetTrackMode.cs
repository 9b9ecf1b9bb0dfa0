/*
 * Requests tracking-mode information and decodes it on every read of the TrackingStatus property.
 * Byte 6 is the current mode. Longer replies add bitmasks of supported, enabled and trial modes,
 * each mapped by the same bit tests, followed by 16-bit sizes paired with the trial modes.
 */
using System;
using System.Collections.Generic;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetTrackModeMessage : Message
    {
        public GetTrackModeMessage() : this(null) {
            Initialize((ushort)MessageType.GET_TRACK_MODE_REQ, 0);
        }

        public GetTrackModeMessage(byte[] bytes) : base(bytes) { }
    }

    class GetTrackModeResponse : Message
    {
        public GetTrackModeResponse() : this(null) {
            Initialize((ushort)MessageType.GET_TRACK_MODE_RSP, 12);
        }

        public GetTrackModeResponse(byte[] bytes) : base(bytes) { }

        public TrackingStatus TrackingStatus
        {
            get
            {
                TrackingStatus status = new TrackingStatus();
                status.CurrentTrackingMode = (TrackingMode)ToByte(6);
                status.EnabledTrackingModes    = new List<TrackingMode>();
                status.SupportedTrackingModes   = new List<TrackingMode>();

                // With only the mode byte, the lists stay empty. The supported mask is read at 7,
                // the enabled mask at 11 and the trial mask at 15, each only when the header size
                // passes its threshold, otherwise 0.
                if (this.SizeFromHeader() > 7)
                {
                    UInt32 supported_tracking_modes = ToUInt32(7);
                    UInt32 enabled_tracking_modes = this.SizeFromHeader() > 8 ? ToUInt32(11) : 0;
                    List<Int32> sizes = new List<Int32>();
                    List<TrackingMode> trial_modes = parseBitForTrackModes(this.SizeFromHeader() > 12 ? ToUInt32(15) : 0);

                    // Bits 1, 2 and 4 stand for Golf, Soccer and BiDirectionalSoccer; higher bits
                    // are ignored.
                    if ((supported_tracking_modes & 1) != 0){
                        status.SupportedTrackingModes.Add(TrackingMode.Golf);
                    }
                    if ((supported_tracking_modes & 2) != 0){
                        status.SupportedTrackingModes.Add(TrackingMode.Soccer);
                    }

                    if ((supported_tracking_modes & 4) != 0){
                        status.SupportedTrackingModes.Add(TrackingMode.BiDirectionalSoccer);
                    }

                    if ((enabled_tracking_modes & 1) != 0){
                        status.EnabledTrackingModes.Add(TrackingMode.Golf);
                    }

                    if ((enabled_tracking_modes & 2) != 0){
                        status.EnabledTrackingModes.Add(TrackingMode.Soccer);
                    }

                    if ((enabled_tracking_modes & 4) != 0){
                        status.EnabledTrackingModes.Add(TrackingMode.BiDirectionalSoccer);
                    }

                    // Sizes are every whole 16-bit value from offset 19 to the end of the buffer;
                    // an odd last byte is dropped.
                    for (int i = 19; i + 1 < data_.Length; i += 2)
                        sizes.Add(ToUInt16(i));

                    // Pairing is by position: trial mask 5 gives Golf then BiDirectionalSoccer, so
                    // sizes[0] goes with Golf and sizes[1] with BiDirectionalSoccer. Extras on
                    // either side are dropped.
                    for (int i =0; i < trial_modes.Count && i < sizes.Count; ++i)
                    {
                        status.TrialStatuses.Add(new TrialStatus(trial_modes[i], sizes[i]));
                    }
                }
                return status;

            }
        }

        /// <summary>
        /// Modes come back in bit order (Golf, Soccer, BiDirectionalSoccer), which fixes the order
        /// the sizes pair with.
        /// </summary>
        private List<TrackingMode> parseBitForTrackModes(UInt32 bit)
        {
            List<TrackingMode> modes = new List<TrackingMode>();
            if((bit & 1) != 0)
            {
                modes.Add(TrackingMode.Golf);
            }
            if ((bit & 2) != 0)
            {
                modes.Add(TrackingMode.Soccer);
            }
            if ((bit & 4) != 0)
            {
                modes.Add(TrackingMode.BiDirectionalSoccer);
            }
            return modes;
        }
    }
}
