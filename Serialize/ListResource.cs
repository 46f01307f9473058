/*
 * Gives a list of Resource objects its own named, serializable type.
 */
using System.Collections.Generic;

namespace Serialize {
    public class ListResource : List<Resource> {
    }
}
