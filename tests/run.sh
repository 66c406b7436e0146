#!/bin/bash
# Builds everything and runs the tests under Mono; ends with "N passed, N failed".
set -e
cd "$(dirname "$0")/.."
dotnet build SeoTools.sln -c Release -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export HOME="$(mktemp -d)" MONO_IOMAP=all SEOTOOLS_POSTHOG_HOST=http://127.0.0.1:9
# Nothing reaches an outside address: the fixture points these at its own servers on 127.0.0.1.
export SEOTOOLS_CONNECTOR_API_URL=http://127.0.0.1:9/ SEOTOOLS_STORE_DOMAIN=http://127.0.0.1:9 SEOTOOLS_BUGSINK_DSN=http://key@127.0.0.1:9/5 SEOTOOLS_LATEST_VERSION_URL=http://127.0.0.1:9/
set +e
xvfb-run -a mono "$runner" tests/SeoTools.Tests/bin/Release/SeoTools.Tests.dll -noshadow -xml "$HOME/results.xml"
code=$?
set -e
total=$(grep -o 'total="[0-9]*"' "$HOME/results.xml" | head -1 | grep -o '[0-9]*')
failed=$(grep -o 'failed="[0-9]*"' "$HOME/results.xml" | head -1 | grep -o '[0-9]*')
skipped=$(grep -o 'skipped="[0-9]*"' "$HOME/results.xml" | head -1 | grep -o '[0-9]*')
errors=$(grep -o 'errors="[0-9]*"' "$HOME/results.xml" | head -1 | grep -o '[0-9]*')
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $code
