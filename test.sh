#!/usr/bin/env bash
# Builds the whole solution and runs every test project under tests/:
# net10.0 projects with `dotnet test`, net48 projects under Mono with xunit's console runner.
# Installs Mono and Xvfb when they are missing and starts Xvfb when DISPLAY is unset.
# Ends with one line "N passed, N failed"; exits non-zero when anything fails.
set -u
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null 2>&1 || need+=(mono-devel)
command -v Xvfb >/dev/null 2>&1 || need+=(xvfb)
command -v xauth >/dev/null 2>&1 || need+=(xauth)
if [ ${#need[@]} -gt 0 ]; then
  echo "installing ${need[*]}"
  apt-get update -qq >/dev/null && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null \
    || { echo "could not install ${need[*]}"; echo "0 passed, 1 failed"; exit 1; }
fi

if [ -z "${DISPLAY:-}" ]; then
  # Xvfb picks a free display and writes its number once it is ready.
  display_file=$(mktemp)
  Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>"$display_file" >/dev/null 2>&1 &
  xvfb_pid=$!
  trap 'kill $xvfb_pid 2>/dev/null; rm -f "$display_file"' EXIT
  for _ in $(seq 100); do [ -s "$display_file" ] && break; sleep 0.1; done
  export DISPLAY=":$(head -1 "$display_file")"
fi
export MONO_IOMAP=all

if ! dotnet build Solution.sln -nologo -v q; then
  echo "build failed"
  echo "0 passed, 1 failed"
  exit 1
fi

runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
results=$(mktemp -d)
passed=0
failed=0
for proj in tests/*/*.csproj; do
  dir=$(dirname "$proj")
  name=$(basename "$proj" .csproj)
  if grep -q '<TargetFramework>net48<' "$proj"; then
    timeout 900 mono "$runner" "$dir/bin/Debug/net48/$name.dll" -noshadow -xml "$results/$name.xml"
    if [ -f "$results/$name.xml" ]; then
      p=$(grep -o '<assembly [^>]*' "$results/$name.xml" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*' | head -1)
      f=$(grep -o '<assembly [^>]*' "$results/$name.xml" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*' | head -1)
    else
      p=0; f=1
    fi
  else
    timeout 900 dotnet test "$proj" --no-build -nologo --logger "trx;LogFileName=$results/$name.trx"
    if [ -f "$results/$name.trx" ]; then
      p=$(grep -o '<Counters [^>]*' "$results/$name.trx" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
      f=$(grep -o '<Counters [^>]*' "$results/$name.trx" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
    else
      p=0; f=1
    fi
  fi
  passed=$((passed + ${p:-0}))
  failed=$((failed + ${f:-1}))
done
rm -rf "$results"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
