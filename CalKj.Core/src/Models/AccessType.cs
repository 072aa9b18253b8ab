/*
 * Access kinds for XML serialization, each written as its XmlEnum text.
 */
using System.Xml.Serialization;

namespace CalKj.Core.Models
{
    [XmlRoot("Access")]
    public enum AccessType
    {
        /// <summary>
        /// Unknown is zero, the enum default, so an unset value reads as Unknown.
        /// </summary>
        [XmlEnum("")] Unknown,

        [XmlEnum("Default")]
        Default,

        [XmlEnum("RateApp")]
        RateApp,

        [XmlEnum("ShareApp")]
        ShareApp,

        [XmlEnum("InviteFriends")]
        InviteFriends
    }
}
