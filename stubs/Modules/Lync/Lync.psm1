# Stand-in for the Lync Server management module: the cmdlets that CMPrepare's scripts call, over the
# deployment file StandInData/Deployment.json (or CMPREPARE_STANDIN_DEPLOYMENT). Trusted application
# pools and applications it creates are kept in the state folder (Lync.json), the certificates it
# issues in the machine's certificate store (CertificateStore.json). Unknown input is an error.

function Get-LyncState { Get-StandInState 'Lync' @{ Pools = @(); Applications = @(); LastRequestId = 0 } }

function Get-CsServerVersion { (Get-StandInData 'Deployment').Version }

function Get-CsSipDomain {
    (Get-StandInData 'Deployment').SipDomains | ForEach-Object { [pscustomobject]@{ Identity = $_.Name; Name = $_.Name; IsDefault = [bool]$_.IsDefault } }
}

function Get-CsService([switch]$UserServer) {
    foreach ($pool in (Get-StandInData 'Deployment').Pools) {
        if ($pool.Registrar -and -not $UserServer) {
            [pscustomobject]@{ Identity = "Registrar:$($pool.Fqdn)"; PoolFqdn = $pool.Fqdn; Role = 'Registrar' }
        }
        if ($pool.UserDatabase) {
            [pscustomobject]@{ Identity = "UserServer:$($pool.Fqdn)"; PoolFqdn = $pool.Fqdn; Role = 'UserServer'; UserDatabase = "UserDatabase:$($pool.UserDatabase)" }
        }
    }
}

function Get-CsPool([Parameter(Mandatory)][string]$Identity) {
    $pools = @((Get-StandInData 'Deployment').Pools) + @((Get-LyncState).Pools)
    $pool = $pools | Where-Object { $_.Fqdn -eq $Identity } | Select-Object -First 1
    if (-not $pool) { Write-Error "Cannot find pool `"$Identity`" in the topology."; return }
    [pscustomobject]@{ Identity = $pool.Fqdn; Fqdn = $pool.Fqdn; Site = "Site:$($pool.Site)"; Computers = @($pool.Computers) }
}

function Get-CsSite([Parameter(Mandatory)][string]$Identity) {
    $site = (Get-StandInData 'Deployment').Sites | Where-Object { $Identity -in $_.Name, "Site:$($_.Name)", "$($_.SiteId)" }
    if (-not $site) { Write-Error "Cannot find site `"$Identity`"."; return }
    [pscustomobject]@{ Identity = "Site:$($site.Name)"; SiteId = $site.SiteId; DisplayName = $site.Name }
}

function Get-CsComputer([Parameter(Mandatory)][string]$Pool) {
    $found = Get-CsPool -Identity $Pool
    if ($found) { $found.Computers | ForEach-Object { [pscustomobject]@{ Identity = $_; Fqdn = $_; Pool = $found.Fqdn } } }
}

function New-CsTrustedApplicationPool {
    param([Parameter(Mandatory)][string]$Identity, [Parameter(Mandatory)][string]$Registrar, [bool]$RequiresReplication = $true,
          [Parameter(Mandatory)][string]$Site, [Parameter(Mandatory)][string]$ComputerFqdn)
    $deployment = Get-StandInData 'Deployment'
    $registrarPool = $deployment.Pools | Where-Object { $_.Registrar -and $Registrar -in $_.Fqdn, "Registrar:$($_.Fqdn)" }
    if (-not $registrarPool) { Write-Error "Registrar `"$Registrar`" is not a registrar service in the topology."; return }
    $siteFound = Get-CsSite -Identity $Site
    if (-not $siteFound) { return }
    if (Get-CsPool -Identity $Identity -ErrorAction SilentlyContinue) { Write-Error "Pool `"$Identity`" already exists."; return }
    $state = Get-LyncState
    $pool = @{ Fqdn = $Identity; Site = $siteFound.DisplayName; Registrar = $registrarPool.Fqdn; Computers = @($ComputerFqdn); RequiresReplication = $RequiresReplication }
    $state.Pools += $pool
    Save-StandInState 'Lync' $state
    [pscustomobject]@{ Identity = "TrustedApplicationPool:$Identity"; PoolFqdn = $Identity; Registrar = "Registrar:$($pool.Registrar)"; Site = "Site:$($pool.Site)"; Computers = @($ComputerFqdn) }
}

function Enable-CsTopology { }

function Get-CsTrustedApplicationComputer([Parameter(Mandatory)][string]$Identity) {
    $pool = (Get-LyncState).Pools | Where-Object { $Identity -in $_.Computers } | Select-Object -First 1
    if (-not $pool) { Write-Error "Cannot find trusted application computer `"$Identity`"."; return }
    [pscustomobject]@{ Identity = $Identity; Fqdn = $Identity; Pool = $pool.Fqdn }
}

function ConvertTo-TrustedApplication($application) {
    [pscustomobject]@{ Identity = "$($application.TrustedApplicationPoolFqdn)/$($application.ApplicationId)"; ApplicationId = $application.ApplicationId
        TrustedApplicationPoolFqdn = $application.TrustedApplicationPoolFqdn; Port = $application.Port; ServiceGruu = $application.ServiceGruu }
}

function New-CsTrustedApplication {
    param([Parameter(Mandatory)][string]$ApplicationId, [Parameter(Mandatory)][string]$TrustedApplicationPoolFqdn, [Parameter(Mandatory)][int]$Port)
    $state = Get-LyncState
    if (-not ($state.Pools | Where-Object { $_.Fqdn -eq $TrustedApplicationPoolFqdn })) { Write-Error "Cannot find trusted application pool `"$TrustedApplicationPoolFqdn`"."; return }
    if ($ApplicationId -notlike 'urn:application:*') { $ApplicationId = "urn:application:$ApplicationId" }
    $inPool = @($state.Applications | Where-Object { $_.TrustedApplicationPoolFqdn -eq $TrustedApplicationPoolFqdn })
    if ($inPool | Where-Object { $_.ApplicationId -eq $ApplicationId }) { Write-Error "Trusted application `"$ApplicationId`" already exists."; return }
    if ($inPool | Where-Object { $_.Port -eq $Port }) { Write-Error "Port $Port is already used by another trusted application on `"$TrustedApplicationPoolFqdn`"."; return }
    $sipDomain = (Get-CsSipDomain | Where-Object IsDefault).Name
    $application = @{ ApplicationId = $ApplicationId; TrustedApplicationPoolFqdn = $TrustedApplicationPoolFqdn; Port = $Port
        ServiceGruu = "sip:$TrustedApplicationPoolFqdn@$sipDomain;gruu;opaque=srvr:$($ApplicationId.Split(':')[-1]):$([guid]::NewGuid().ToString('N'))" }
    $state.Applications += $application
    Save-StandInState 'Lync' $state
    ConvertTo-TrustedApplication $application
}

function Get-CsTrustedApplication([Parameter(Mandatory)][string]$Identity) {
    $application = (Get-LyncState).Applications | Where-Object { "$($_.TrustedApplicationPoolFqdn)/$($_.ApplicationId)" -eq $Identity }
    if (-not $application) { Write-Error "Cannot find trusted application `"$Identity`"."; return }
    ConvertTo-TrustedApplication $application
}

# A CA marked Pending leaves the request pending; any other issues the certificate into the store.
function Request-CsCertificate {
    param([switch]$New, [string]$Type, [Parameter(Mandatory)][string]$FriendlyName, [Parameter(Mandatory)][string]$CA, [Parameter(Mandatory)][string]$ComputerFQDN)
    $authority = (Get-StandInData 'Deployment').CertificateAuthorities | Where-Object { "$($_.Computer)\$($_.Name)" -eq $CA }
    if (-not $authority) { Write-Error "Certificate authority `"$CA`" could not be reached."; return }
    $state = Get-LyncState
    $state.LastRequestId++
    Save-StandInState 'Lync' $state
    if ($authority.Pending) { return [pscustomobject]@{ RequestStatus = 'Pending'; RequestId = $state.LastRequestId; CA = $CA } }
    $certificate = @{ FriendlyName = $FriendlyName; Subject = "CN=$ComputerFQDN"; Issuer = "CN=$($authority.Name)"
        Thumbprint = ([guid]::NewGuid().ToString('N') + [guid]::NewGuid().ToString('N')).Substring(0, 40).ToUpper(); NotAfter = (Get-Date).AddYears(2).ToString('s') }
    Save-StandInState 'CertificateStore' (@(Get-StandInState 'CertificateStore' @()) + $certificate)
    [pscustomobject]($certificate + @{ RequestStatus = 'Issued'; RequestId = $state.LastRequestId })
}
