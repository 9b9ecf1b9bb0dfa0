/*
 * Describes a saved shot being reported, together with the problems checked for it, free-text
 * comments and the club used. The enums give fixed numeric codes to problem kinds, clubs and shot
 * types.
 */
using DeviceInterfaceLib.Structures;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CloudProxyService.HdtWebStructures
{
    public class SendShotInfo
    {
        /// <summary>
        /// Ball problems use 0–5 and club problems use 50–56; ClubPath is 56 and so comes after
        /// ClubOther in numeric order.
        /// </summary>
        public  enum ProblemsChecked{
            BallLaunch=0,
            BallSpeed=1,
            BallSpin=2,
            BallElevation=3,
            BallAzimuth=4,
            BallOther=5,

            ClubData=50,
            ClubSpeed=51,
            ClubAoA=52,
            ClubLoftLie=53,
            ClubFace=54,
            ClubOther=55,
            ClubPath=56,
        } 

        /// <summary>
        /// Club codes start at 100, and None is 200, the default for the club property.
        /// </summary>
        public enum Club
        {
            Driver = 100, 
            Wood = 101,
            Hybrid = 102,
            Iron= 103,
            Wedge = 104,
            Putter = 105,
            None= 200
        }
        /// <summary>
        /// Backed by byte with the device library's ball and club constants, so a byte accepted by
        /// CommandParamParser.GetShotType can be cast to this enum directly.
        /// </summary>
        public enum ShotType : byte
        {
            BallShot = DeviceInterfaceLib.Constants.MessageConstants.SHOT_TYPE_BALL,
            ClubShot = DeviceInterfaceLib.Constants.MessageConstants.SHOT_TYPE_CLUB
        }

        public SaveShotData file { get; set; }
        public IList<ProblemsChecked> problems { get; set; } = new List<ProblemsChecked>();
        public string comments { get; set; } = "";
        public Club club { get; set; } = Club.None;

        /// <summary>
        /// System.Text.Json skips this property, so shot_type is never written to or read from the
        /// JSON form.
        /// </summary>
        [JsonIgnore]
        public byte shot_type { get; set; }
    }
}
