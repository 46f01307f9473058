/*
 * Holds trusted-application and registrar connection settings as plain public properties with no
 * logic, so the XmlSerializer used by the Serialize class's methods can write and read it property
 * by property.
 */
using System;

namespace Serialize {
    [Serializable]
    public class UcmaConfiguration {
        public string TrustedAppComputerFqdn {
            get;
            set;
        }

        /// <summary>
        /// An int port stays 0 when its element is missing from deserialized XML, and the same
        /// holds for RegistrarPort.
        /// </summary>
        public int TrustedAppPort {
            get;
            set;
        }

        public string TrustedAppComputerGruu {
            get;
            set;
        }

        public string CertificateFriendlyName {
            get;
            set;
        }

        public string TrustedAppEpOwnerUri {
            get;
            set;
        }

        public string RegistrarFqdn {
            get;
            set;
        }

        public int RegistrarPort {
            get;
            set;
        }

        public string TrustedApplicationPoolIdentity {
            get;
            set;
        }

        public string TrustedApplicationIdentity {
            get;
            set;
        }

        public string ServerApplicationIdentity {
            get;
            set;
        }

        public string TrustedApplicationEndPointIdentity {
            get;
            set;
        }
    }
}
