/*
 * Describes one online domain with its optional customer, sign-in values and attached resources.
 */
using System;

namespace Serialize
{
    public class DomainOnline
    {
        public long Id { get; set; }
        public long? CustomerId { get; set; }
        public String DomainName { get; set; }
        public ListResource Resources { get; set; }
        public String UserId { get; set; }
        public String Password { get; set; }

        public DomainOnline()
        {
            // Creates Resources up front so a new domain never holds a null there.
            this.Resources = new ListResource();
        }
    }
}
