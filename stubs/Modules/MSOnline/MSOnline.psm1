# Stand-in for the MSOnline module (Office 365): Connect-MsolService checks the credential against
# the accounts of the stand-in tenant file (StandInData/Tenant.json, or CMPREPARE_STANDIN_TENANT),
# and Get-MsolDomain returns the connected account's tenant domains.

$connected = $null

function Connect-MsolService {
    param([Parameter(Mandatory)][pscredential]$Credential)
    $password = $Credential.GetNetworkCredential().Password
    $account = (Get-StandInData 'Tenant').Accounts | Where-Object { $_.UserPrincipalName -eq $Credential.UserName -and $_.Password -eq $password }
    if (-not $account) {
        $script:connected = $null
        Write-Error "Authentication Error: Bad username or password."
        return
    }
    $script:connected = $account
}

function Get-MsolDomain {
    param([string]$DomainName)
    if (-not $script:connected) { Write-Error "You must call the Connect-MsolService cmdlet before calling any other cmdlets."; return }
    $domains = @($script:connected.Domains | Where-Object { -not $DomainName -or $_.Name -eq $DomainName })
    if ($DomainName -and $domains.Count -eq 0) { Write-Error "Domain $DomainName does not exist."; return }
    $domains | ForEach-Object { [pscustomobject]@{ Name = $_.Name; Status = $_.Status; IsDefault = [bool]$_.IsDefault } }
}
