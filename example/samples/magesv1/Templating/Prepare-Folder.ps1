# Template script of the MagesV1 sample model: the Hydra module runs it before it writes the inputs
# of a run. It creates the run directory (<model directory>/<run number> for a MagesV1 model)
# and copies there what the run needs from this template: the result files recorded with the model,
# which the solver stand-in (stubs/solver/hydra-solver.sh) puts into res/.
param(
    [Parameter(Mandatory = $true)][string] $RunNumber,
    [Parameter(Mandatory = $true)][string] $Scenario,
    [Parameter(Mandatory = $true)][string] $TemplatePath,
    [Parameter(Mandatory = $true)][string] $ModelDirectory
)
$ErrorActionPreference = 'Stop'

$runDirectory = Join-Path $ModelDirectory $RunNumber
$recorded = Join-Path $runDirectory 'recorded-results'
New-Item -ItemType Directory -Force -Path $recorded | Out-Null
Copy-Item -Path (Join-Path (Join-Path $TemplatePath 'recorded-results') '*') -Destination $recorded -Force
Write-Output "Prepare-Folder: run $RunNumber, scenario $Scenario, in $runDirectory"
