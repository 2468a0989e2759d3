#!/usr/bin/env bash
# Builds the add-in, starts it in the Media Center stand-in and checks the dialog each request shows.
cd "$(dirname "$0")/.." || exit 1
dotnet build src/BRARETEC/Source/mceDialog/AddIn/mceDialogAddIn.csproj -o bin >/dev/null || { echo "build failed"; exit 1; }
image=$(mktemp --suffix=.png)
passed=0 failed=0
check() { # what, request (backslash escapes allowed), expected output
    out=$(printf '%b\n' "$2" | xvfb-run -a mono bin/MediaCenter.exe "MediaCenter.mceDialog.AddIn.mceDialogAddIn, mceDialogAddIn")
    if [ $? -eq 0 ] && [ "$out" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: got '$out'"; fi
}
check "image that exists" "Hello¦World¦$image¦5" "Dialog caption=\"Hello\" text=\"World\" buttons=1 timeout=5 modal=False image=\"$image\""
check "image that does not exist" "Cap¦Text¦/no/such/image.png¦3" 'Dialog caption="Cap" text="Text" buttons=1 timeout=3 modal=False image=""'
check "text cut at NUL" 'Cap¦Text¦¦4\0Other¦More¦¦9' 'Dialog caption="Cap" text="Text" buttons=1 timeout=4 modal=False image=""'
check "too few parts" "Cap¦Text¦$image" ''
check "fourth part not a number" 'Cap¦Text¦¦soon' ''
check "empty line" '' ''
rm -f "$image"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
