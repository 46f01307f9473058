# Stand-in bridge for the System.Management.Automation stand-in: one PowerShell process per open
# runspace. Each line read is a base64 UTF-8 script; it runs in this one scope (so variables stay),
# and one reply line goes back: "@@cmp@@" and JSON of the output objects, the non-terminating
# errors and the terminating error, if any. Windows-only type names are mapped to stand-ins.
$env:PSModulePath = (Join-Path $PSScriptRoot 'Modules') + [IO.Path]::PathSeparator + $env:PSModulePath
if (-not $env:COMPUTERNAME) { $env:COMPUTERNAME = [Environment]::MachineName }
Import-Module WindowsHost
$__cmpTypes = @{
    'System.DirectoryServices.ActiveDirectory.Domain'        = 'StandInDomain'
    'System.Security.Cryptography.X509Certificates.X509Store' = 'StandInCertificateStore'
}

function __cmpIsPlain($value) {
    $code = [int][Type]::GetTypeCode($value.GetType())
    return $value -isnot [enum] -and (($code -ge 3 -and $code -le 15) -or $code -eq 18)
}

function __cmpValue($value) {
    if ($null -eq $value -or (__cmpIsPlain $value)) { return $value }
    if ($value -is [Collections.IEnumerable]) { return , @($value | ForEach-Object { "$_" }) }
    return "$value"
}

while ($null -ne ($__cmpLine = [Console]::In.ReadLine())) {
    $__cmpScript = [Text.Encoding]::UTF8.GetString([Convert]::FromBase64String($__cmpLine))
    foreach ($__cmpType in $__cmpTypes.Keys) { $__cmpScript = $__cmpScript.Replace($__cmpType, $__cmpTypes[$__cmpType]) }
    $__cmpReply = @{ out = @(); err = @(); fail = $null }
    try {
        foreach ($__cmpItem in (. ([scriptblock]::Create($__cmpScript)) 2>&1)) {
            if ($null -eq $__cmpItem) { continue }
            if ($__cmpItem -is [Management.Automation.ErrorRecord]) { $__cmpReply.err += "$__cmpItem"; continue }
            $__cmpPlain = __cmpIsPlain $__cmpItem
            $__cmpProps = @{}
            if (-not $__cmpPlain) {
                foreach ($__cmpProp in $__cmpItem.PSObject.Properties) {
                    try { $__cmpProps[$__cmpProp.Name] = __cmpValue $__cmpProp.Value } catch { }
                }
            }
            $__cmpReply.out += @{ type = $__cmpItem.GetType().FullName; text = "$__cmpItem"; value = $(if ($__cmpPlain) { $__cmpItem }); props = $__cmpProps }
        }
    }
    catch { $__cmpReply.fail = $_.Exception.Message }
    [Console]::Out.WriteLine('@@cmp@@' + (ConvertTo-Json $__cmpReply -Depth 6 -Compress))
}
