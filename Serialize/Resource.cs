/*
 * Describes one user account: names, sign-in and contact details, manager, department and an
 * enabled flag.
 */
namespace Serialize
{
    public class Resource
    {
        public long Id { get; set; }
        /// <summary>
        /// Nullable, so a resource may have no customer.
        /// </summary>
        public long? CustomerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string Upn { get; set; }
        public string DomainName { get; set; }
        public string Email { get; set; }
        public string Sip { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Manager { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// Defaults to false, so a new resource starts disabled.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
