#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; prints "N passed, N failed" and keeps dotnet's exit code.
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build DtmCommonComponents.slnx -nologo -v q || exit 1
# The pty shim (stubs/PtyShim) that lets Mono's SerialPort open the pty pairs of the serial-line tests.
mkdir -p stubs/PtyShim/bin && gcc -shared -fPIC -O2 -o stubs/PtyShim/bin/libptyshim.so stubs/PtyShim/ptyshim.c -ldl || exit 1
rm -rf tests/TestResults
LD_PRELOAD="$PWD/stubs/PtyShim/bin/libptyshim.so" xvfb-run -a dotnet test tests/Fdt.Dtm.CommonComponent.Tests.csproj --no-build -nologo --logger "trx;LogFileName=results.trx"
rc=$?
trx=tests/TestResults/results.trx
if [ -f "$trx" ]; then
  passed=$(grep -o '<Counters [^>]*' "$trx" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
  failed=$(grep -o '<Counters [^>]*' "$trx" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
  echo "${passed:-0} passed, ${failed:-0} failed"
else
  echo "0 passed, 1 failed"
  [ $rc -eq 0 ] && rc=1
fi
exit $rc
