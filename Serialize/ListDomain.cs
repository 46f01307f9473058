/*
 * Wraps a result: the manager type, a success flag, error text and the list of online domains.
 */
using System;
using System.Collections.Generic;

namespace Serialize
{
    [Serializable]
    public class ListDomain
    {
        public ContactsManagerType CmType { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public List<DomainOnline> ListOnlineDomains { get; set; }
        public ListDomain()
        {
            // The list starts empty, so a failed result still gives a non-null ListOnlineDomains.
            ListOnlineDomains = new List<DomainOnline>();
        }


    }
}
