#!/usr/bin/env bash
# Example installation: lays out the folders and registers in Mono's registry what the design
# application's installer would, from the files beside this script.
# Usage: bash stubs/example/install.sh [folder] [registry key]
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "${1:-$HOME/ReportManagerExample}"
target=$(cd "${1:-$HOME/ReportManagerExample}" && pwd)
key=${2:-'Software\ReportManagerExample'}
cp -r "$here/Data" "$here/Reports" "$here/Design" "$target/"
csharp -e "
Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\$key\\Design\\20-20 Reports\", \"ReportsPath\", \"$target/Reports\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\$key\\Design\\20-20 Reports\", \"ResXPath\", \"$target/Reports/Common.resx\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\$key\\Design\\20-20 Reports\", \"LogToFile\", \"-1\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\$key\\design\", \"\", \"$target/Design\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\$key\\design\", \"DataPath\", \"$target/Data\");
"
echo "Installed in $target under HKEY_CURRENT_USER\\$key; open design: $target/Design/OpenDesign.xml"
