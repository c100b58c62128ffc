namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// IP地址类型
    /// </summary>
	public enum IP_ADDRESS_TYPE:int
    {
        /// <summary>
        /// 任意IP地址
        /// </summary>
		ANY,
        /// <summary>
        /// 仅网络地址
        /// </summary>
		NETWORK_ID,
        /// <summary>
        /// 网络地址(缺省为0)
        /// </summary>
        NETWORK_ID_INCLUDING_DEFAULT,
        /// <summary>
        /// 组播地址
        /// </summary>
		MULTICAST,
        /// <summary>
        /// 子网掩码
        /// </summary>
        SUBNET_MASK,
        /// <summary>
        /// 子网掩码(可以为0)
        /// </summary>
        SUBNET_MASK_ALLOW_0s,
        /// <summary>
        /// 目的地址(除了组播地址，255)
        /// </summary>
        VALID_DESTINATION
	} ; 
}
