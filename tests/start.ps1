param([switch]$NoElevate)
"$NoElevate $env:BOCONGCUVP_EXE $env:PSExecutionPolicyPreference" | Set-Content start.txt
