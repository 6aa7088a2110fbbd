#!/bin/sh
# Builds the helper and runs it as DisplayFusion does, in a fresh TMPDIR.
cd "$(dirname "$0")/.." || exit 1
project=src/Sources/DisplayFusionPro/DisplayFusionHelperWin8
dotnet build -nologo -v q $project || exit 1
app=$PWD/$project/bin/Debug/net10.0/DisplayFusionHelperWin8.dll
export TMPDIR="$(mktemp -d)"
trap 'rm -rf "$TMPDIR"' EXIT
cd "$TMPDIR" || exit 1
pass=0 fail=0

# expect <exit code> <text the output holds> <arguments>
expect()
{
	code=$1 text=$2
	shift 2
	out=$(dotnet "$app" "$@")
	case "$? $out" in
		"$code "*"$text"*) pass=$((pass + 1)) ;;
		*) fail=$((fail + 1)); echo "FAILED $*: $out" ;;
	esac
}

printf '\211PNG\r\n\032\npicture' > picture.png
expect 0 "SetWindowsLogon: picture.png" -setwindowslogon picture.png
if cmp -s picture.png LockScreen; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAILED: LockScreen does not hold picture.png"; fi

# error paths
: > empty.png
echo text > text.png
expect 255 "Error: Not enough command line parameters. [1]" -setwindowslogon
expect 255 "Error: File not found: missing.png" -setwindowslogon missing.png
expect 255 "Error: Failed to read File." -setwindowslogon empty.png
expect 255 "Error: Error waiting for operation." -setwindowslogon text.png
expect 254 "" -unknown picture.png

echo "$pass passed, $fail failed"
[ $fail = 0 ]
