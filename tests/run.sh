#!/usr/bin/env bash
# Builds the solution and runs every test; installs what the tests need on a clean machine.
set -euo pipefail
cd "$(dirname "$0")/.."
updated=
need() { # need COMMAND PACKAGE: installs the Debian package when the command is missing
    command -v "$1" >/dev/null && return
    [ -n "$updated" ] || { apt-get update -qq; updated=1; }
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "$2" >/dev/null
}
need socat socat
need gcc gcc
need mono mono-complete
need xvfb-run xvfb
need xauth xauth

dotnet build SELMETRA.sln
dotnet test tests/JALRAREL.Tests --no-build

# The device tests talk to the PC adapter stand-in (stubs/PcAdapter) on a pseudo-terminal that
# socat makes at /dev/ttyUSB0. The preloaded library answers the modem-line ioctls a pty lacks; a
# private tmpfs over /sys/class makes .NET list serial ports from /dev.
gcc -shared -fPIC -O2 -o tests/Device.Tests/obj/libmodemlines.so stubs/PcAdapter/modemlines.c -ldl
unshare -m sh -c 'mount -t tmpfs none /sys/class &&
    LD_PRELOAD="$PWD/tests/Device.Tests/obj/libmodemlines.so" dotnet test tests/Device.Tests --no-build'

# The live view (Windows Forms) runs under Mono in Xvfb. It builds its image paths with
# backslashes: MONO_IOMAP lets Mono's file streams open them, but Image.FromFile goes to native
# GDI+, which needs the files under the literal names those paths form.
out=tests/LiveView.Tests/bin/Debug/net48
for f in "$out"/images/*; do cp "$f" "$out/images\\$(basename "$f")"; done
MONO_IOMAP=all xvfb-run -a dotnet test tests/LiveView.Tests --no-build
