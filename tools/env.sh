# Sourced by the README's commands and .ci/run: puts a `powershell.exe` on the PATH.
# HydraInputWriterService starts `powershell.exe` for the model's Templating/Prepare-Folder.ps1;
# on this machine that is PowerShell from NuGet (dotnet tool `PowerShell`, 7.6.10), installed
# once into .tools/ and reached through a small `powershell.exe` that hands on to `pwsh`.
_root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
if [ ! -x "$_root/.tools/pwsh" ]; then
  dotnet tool install --tool-path "$_root/.tools" PowerShell --version 7.6.10 >/dev/null
fi
if [ ! -x "$_root/.tools/bin/powershell.exe" ]; then
  mkdir -p "$_root/.tools/bin"
  printf '#!/bin/sh\nexec "%s/.tools/pwsh" "$@"\n' "$_root" > "$_root/.tools/bin/powershell.exe"
  chmod +x "$_root/.tools/bin/powershell.exe"
fi
export PATH="$_root/.tools/bin:$PATH"
