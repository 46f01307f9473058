# Stand-in bridge for the System.Management.Automation stand-in: one PowerShell process per open
# runspace, holding one runspace of its own. Each line read is a base64 UTF-8 script; it runs in
# that runspace (so variables and connections stay), and one reply line goes back: "@@cmp@@" and
# JSON of the output objects, the non-terminating errors and the terminating error, if any.
# Windows-only type names in the script are mapped to the WindowsHost stand-ins; ProgramFiles holds the
# Lync module where Lync Server installs it.
$env:PSModulePath = (Join-Path $PSScriptRoot 'Modules') + [IO.Path]::PathSeparator + $env:PSModulePath
if (-not $env:COMPUTERNAME) { $env:COMPUTERNAME = [Environment]::MachineName }
if (-not $env:ProgramFiles) { $env:ProgramFiles = Join-Path $PSScriptRoot 'ProgramFiles' }
$types = @{
    'System.DirectoryServices.ActiveDirectory.Domain'        = 'StandInDomain'
    'System.Security.Cryptography.X509Certificates.X509Store' = 'StandInCertificateStore'
}
$shell = [powershell]::Create()
$shell.Runspace = [runspacefactory]::CreateRunspace()
$shell.Runspace.Open()
$null = $shell.AddScript('Import-Module WindowsHost').Invoke()

function IsPlain($value) {
    $code = [int][Type]::GetTypeCode($value.GetType())
    return $value -isnot [enum] -and (($code -ge 3 -and $code -le 15) -or $code -eq 18)
}

function ConvertTo-Plain($value) {
    if ($null -eq $value -or (IsPlain $value)) { return $value }
    if ($value -is [Collections.IEnumerable]) { return , @($value | ForEach-Object { "$_" }) }
    return "$value"
}

while ($null -ne ($line = [Console]::In.ReadLine())) {
    $script = [Text.Encoding]::UTF8.GetString([Convert]::FromBase64String($line))
    foreach ($type in $types.Keys) { $script = $script.Replace($type, $types[$type]) }
    $reply = @{ out = @(); err = @(); fail = $null }
    $shell.Commands.Clear()
    $shell.Streams.Error.Clear()
    try {
        foreach ($item in $shell.AddScript($script).Invoke()) {
            if ($null -eq $item) { continue }
            $plain = IsPlain $item
            $properties = @{}
            if (-not $plain) {
                foreach ($property in $item.PSObject.Properties) {
                    try { $properties[$property.Name] = ConvertTo-Plain $property.Value } catch { }
                }
            }
            $reply.out += @{ type = $item.GetType().FullName; text = "$item"; value = $(if ($plain) { $item }); props = $properties }
        }
    }
    catch { $reply.fail = $_.Exception.GetBaseException().Message }
    $reply.err = @($shell.Streams.Error | ForEach-Object { "$_" })
    [Console]::Out.WriteLine('@@cmp@@' + (ConvertTo-Json $reply -Depth 6 -Compress))
}
