/*
 * Carries the outcome of one PowerShell run: a success flag, the output objects and the error
 * text.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace CMPrepare.Classes
{
    public class ResultSummary
    {
        public bool IsSuccess { get; set; }
        public Collection<PSObject>  Result { get; set; }
        public string ErrorMessage { get; set; }
    }
}
