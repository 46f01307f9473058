/*
 * Lists three server generations, Ocs, Lync2010 and Lync2013, with the implicit values 0 to 2.
 */
using System.Windows.Forms;
using System.Management.Automation;
using CMPrepare.Properties;

namespace CMPrepare.Classes
{
    internal enum LyncVersion
    {
        Ocs,
        Lync2010,
        Lync2013
    }
}
