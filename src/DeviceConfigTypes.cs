using System;
namespace Nemesis
{
    #region public enum ByteOrderType

    public enum ByteOrderType
    {
        None = 0,
        /// <summary>
        /// 由最大值開始，業界慣用算法
        /// </summary>
		MSB = 1,
        /// <summary>
        /// 由最小值開始
        /// </summary>
		LSB = 2
    }
    #endregion public enum ByteOrderType
    #region public enum DeviceTypes
    /// <summary>
    /// Values overlap as bits: J1939 (6) contains J1939CPP (2), UDS (7) contains every other bit,
    /// and Trace (3) equals CLIP | J1939CPP.
    /// </summary>
    [Flags]
    public enum DeviceTypes
    {
        None = 0,

        /// <summary>
        /// So HasFlag(J1939CPP) is also true for J1939, UDS and Trace.
        /// </summary>
        J1939 = 0x04 + 0x02,  //6

        /// <summary>
        /// 車廠網島系列 SAE J2534
        /// </summary>
        UDS = 0x04 + 0x02 + 0x01,   //7

        CLIP = 0x01,

        J1939CPP = 0x02,

        /// <summary>
        /// CAN 網域監控功能
        /// </summary>
        Trace = 0x03,
    }
    #endregion public enum DeviceTypes
}
