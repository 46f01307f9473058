/*
 * Defines pool versions with fixed numeric values and a struct that pairs a group name with one of
 * them.
 */
namespace CMPrepare
{
    public enum PoolVersion 
    {
        /// <summary>
        /// Values 4 to 6 are explicit, so they differ from LyncVersion's 0 to 2, and a cast between
        /// the two enums does not match by name.
        /// </summary>
        Ocs = 4,
        Lync2010 = 5,
        Lync2013 = 6
    }

    /// <summary>
    /// A pool group together with its Lync version.
    /// </summary>
    public struct PoolWithVersion
    {
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>The name of the group.</value>
        public string GroupName { get; set; }
        /// <summary>
        /// Gets or sets the pool version.
        /// </summary>
        /// <value>The pool version.</value>
        public PoolVersion PoolVersion { get; set; }
    }
}
