# Stand-in for the Windows pieces that PowerShell on Linux lacks and that the CMPrepare scripts use:
# the machine's execution policy, HKLM registry values, the LocalMachine "My" certificate store,
# the current Active Directory domain and [ADSI] on the CA enrollment container. The bridge always
# imports it. Data files and the state folder come from the environment variables
# CMPREPARE_STANDIN_DEPLOYMENT, CMPREPARE_STANDIN_TENANT and CMPREPARE_STANDIN_STATE, else from
# StandInData/ and StandInState/ beside the bridge.

$standInRoot = Split-Path (Split-Path $PSScriptRoot)

function Get-StandInData([string]$Name) {
    $path = [Environment]::GetEnvironmentVariable("CMPREPARE_STANDIN_$($Name.ToUpper())")
    if (-not $path) { $path = Join-Path $standInRoot "StandInData/$Name.json" }
    Get-Content $path -Raw | ConvertFrom-Json -AsHashtable
}

function Get-StandInStatePath([string]$Name) {
    $folder = $env:CMPREPARE_STANDIN_STATE
    if (-not $folder) { $folder = Join-Path $standInRoot 'StandInState' }
    $null = New-Item -ItemType Directory -Force $folder
    Join-Path $folder "$Name.json"
}

function Get-StandInState([string]$Name, $Default) {
    $path = Get-StandInStatePath $Name
    if (Test-Path $path) { Get-Content $path -Raw | ConvertFrom-Json -AsHashtable } else { $Default }
}

function Save-StandInState([string]$Name, $Value) {
    ConvertTo-Json $Value -Depth 6 | Set-Content (Get-StandInStatePath $Name)
}

function Get-ExecutionPolicy {
    [Microsoft.PowerShell.ExecutionPolicy](Get-StandInState 'ExecutionPolicy' @{ Policy = 'RemoteSigned' }).Policy
}

function Set-ExecutionPolicy([Parameter(Mandatory)][Microsoft.PowerShell.ExecutionPolicy]$ExecutionPolicy) {
    Save-StandInState 'ExecutionPolicy' @{ Policy = "$ExecutionPolicy" }
}

# HKLM: paths are kept in the state file Registry.json; any other path goes to the real cmdlet.
function Set-ItemProperty {
    param([string]$Path, [string]$Name, $Value)
    if ($Path -notlike 'HKLM:*') { return Microsoft.PowerShell.Management\Set-ItemProperty @PSBoundParameters }
    $registry = Get-StandInState 'Registry' @{}
    if (-not $registry.ContainsKey($Path)) { $registry[$Path] = @{} }
    $registry[$Path][$Name] = "$Value"
    Save-StandInState 'Registry' $registry
}

class StandInDomain {
    static [object] GetCurrentDomain() { return [pscustomobject]@{ Name = (Get-StandInData 'Deployment').Domain } }
}

# [ADSI] on "LDAP://CN=Enrollment Services, ..., DC=..": its children are the deployment's CAs.
class StandInDirectoryEntry {
    [string]$Path
    [object[]]$Children = @()
    StandInDirectoryEntry([string]$path) {
        $this.Path = $path
        $deployment = Get-StandInData 'Deployment'
        $suffix = 'DC=' + ($deployment.Domain -replace '\.', ', DC=')
        if ($path -like 'LDAP://CN=Enrollment Services,*' -and $path.EndsWith($suffix)) {
            $this.Children = @($deployment.CertificateAuthorities | ForEach-Object { [pscustomobject]@{ Name = $_.Name; DNSHostName = $_.Computer } })
        }
    }
}

# The LocalMachine "My" store holds the certificates that Request-CsCertificate issued.
class StandInCertificateStore {
    [string]$Name
    [string]$Location
    [object[]]$Certificates = @()
    StandInCertificateStore([string]$name, [string]$location) { $this.Name = $name; $this.Location = $location }
    [void] Open([string]$flags) {
        if ($this.Name -eq 'My' -and $this.Location -eq 'LocalMachine') {
            $this.Certificates = @(Get-StandInState 'CertificateStore' @() | ForEach-Object { [pscustomobject]$_ })
        }
    }
}

$accelerators = [psobject].Assembly.GetType('System.Management.Automation.TypeAccelerators')
$accelerators::Add('ADSI', [StandInDirectoryEntry])
$accelerators::Add('StandInDomain', [StandInDomain])
$accelerators::Add('StandInCertificateStore', [StandInCertificateStore])
