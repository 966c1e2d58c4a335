#!/usr/bin/env bash
# Builds the launcher and runs it under mono as a user would, from another folder, with the stand-in
# application stubs/application next to it. Last line: "N passed, N failed".
root=$(cd "$(dirname "$0")/.." && pwd -P)
dotnet build "$root" -nologo -v q || exit 1
out=$root/bin/Debug/net48
bits=x86; [ "$(getconf LONG_BIT)" = 64 ] && bits=x64
passed=0 failed=0
check() {
    if [ "$2" = "$3" ]; then passed=$((passed + 1)); echo "ok: $1"
    else failed=$((failed + 1)); printf 'FAIL: %s\n--- expected\n%s\n--- got\n%s\n' "$1" "$3" "$2"; fi
}
cd "$(mktemp -d)" || exit 1
rm -f "$out"/UniversalStarterx*.exe

# launch: the matching build runs in the launcher's folder, gets every argument whole, and its exit
# code becomes the launcher's.
cp "$root/stubs/application" "$out/UniversalStarter$bits.exe"
got=$(EXIT_CODE=3 timeout 60 mono "$out/UniversalStarter.exe" 'hello world' 'say "hi"' 'C:\dir\' ''; echo "rc: $?")
check "launch with arguments" "$got" "$(printf '%s\n' "path: $out/UniversalStarter$bits.exe" "cwd: $out" \
    'argc: 4' 'arg: [hello world]' 'arg: [say "hi"]' 'arg: [C:\dir\]' 'arg: []' 'rc: 3')"
got=$(timeout 60 mono "$out/UniversalStarter.exe"; echo "rc: $?")
check "launch without arguments" "$got" "$(printf '%s\n' "path: $out/UniversalStarter$bits.exe" "cwd: $out" 'argc: 0' 'rc: 0')"
mkdir my.exe.d && cp "$out"/UniversalStarter*.exe my.exe.d/
got=$(timeout 60 mono my.exe.d/UniversalStarter.exe; echo "rc: $?")
check "launch from a folder named *.exe*" "$got" "$(printf '%s\n' "path: $PWD/my.exe.d/UniversalStarter$bits.exe" "cwd: $PWD/my.exe.d" 'argc: 0' 'rc: 0')"

# failed start: with no build next to it, the launcher shows the error in a message box titled
# UniversalStarter and returns -1.
rm -f "$out/UniversalStarter$bits.exe"
got=$(timeout 120 xvfb-run -a sh -c 'mono "$1" a & timeout 60 xdotool search --sync --name "^UniversalStarter\$" \
    windowfocus key Return && echo "box closed"; wait $!; echo "rc: $?"' sh "$out/UniversalStarter.exe")
check "failed start" "$got" "$(printf '%s\n' 'box closed' 'rc: 255')"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
