using System;

namespace Serialize {
    /// <summary>
    /// Holds the settings of a server pool.
    /// </summary>
    [Serializable]
    public class Pool {
        #region Properties
        /// <summary>
        /// Return the Pool Type
        /// </summary>
        public string poolType { get; set; }

        /// <summary>
        /// Return the path of Pool for conencting
        /// using "get-csPool -type EnterpriseEdge -BackEndOnly"
        /// this best solution but elevate accounts required
        /// </summary>
        public string poolDomainFQDN { get; set; }

        /// <summary>
        /// Return Pool Name (Service Name).
        /// Remember the path should be "sip" + (pool_Name)
        /// in the case of LSport, since it is formed of FQDN plus name
        /// por example  <<sip/lyncedge1nca.contoso.com:5061>>
        /// </summary>
        public string pool_name { get; set; }

        /// <summary>
        /// Return version from "get-csServerVesion"
        /// </summary>
        public string poolVersion { get; set; }

        /// <summary>
        /// Return Active endPoint to connect by during the session
        /// it will be poolDNSHostName + ":" + ApplicationPort
        /// </summary>
        public string poolPath { get; set; }

        /// <summary>
        /// Return LC_Services string  for the active pool
        /// depends on poolPath value
        /// </summary>
        public string poolLC_ServicesPath { get; set; }

        /// <summary>
        /// Return the math value from Pool hostname
        /// from List<Match> ptrHostName
        /// </summary>
        public string poolDNSHostName { get; set; }

        /// <summary>
        /// TRUE if Pool Type is enable for EE
        /// FALSE otherwise
        /// </summary>
        public string PoolTypeEnableValue { get; set; }

        /// <summary>
        /// Return SIPDomain default
        /// </summary>
        public string SipDomainDefault { get; set; }

        #endregion
    }
}
