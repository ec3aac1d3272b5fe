#!/bin/sh
# Stand-in for the Hydra solver (an engine: it is not rebuilt and computes nothing).
# The compute manager stand-in runs it in the run directory for the model's executable profile.
# It puts the result files recorded with the sample model (which the model's template script
# copies into <run directory>/recorded-results) into res/, where the module reads them back.
run="${1:-.}"
echo "Hydra solver stand-in: run directory $run"
for input in "$run"/*.cmd; do
  [ -f "$input" ] && echo "run settings: $(basename "$input")"
done
mkdir -p "$run/res"
found=0
for result in "$run"/recorded-results/*.w13 "$run"/recorded-results/*.w14 "$run"/recorded-results/*.w15; do
  [ -f "$result" ] || continue
  cp "$result" "$run/res/" && echo "result: $(basename "$result")"
  found=1
done
[ "$found" = 1 ] || { echo "no recorded result in $run/recorded-results" >&2; exit 1; }
