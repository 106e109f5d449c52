"""Test groups for .ci/test: one group a folder under tests/ (root files form the group 'root').
list: the groups; classes GROUP: xunit -class options for its test classes; summary: totals of the results, and the tests that failed."""
import glob, os, re, sys
import xml.etree.ElementTree as ET

def groups():
    g = {}
    for f in glob.glob("tests/**/*.cs", recursive=True):
        if "/bin/" in f or "/obj/" in f:
            continue
        text = open(f, encoding="utf-8-sig").read()
        if "[Fact" not in text and "[Theory" not in text:
            continue
        parts = f.split("/")
        name = parts[1] if len(parts) > 2 else "root"
        ns = re.search(r"^\s*namespace\s+([\w.]+)", text, re.M).group(1)
        for c in re.findall(r"^\s*public\s+(?:sealed\s+)?class\s+(\w+)", text, re.M):
            g.setdefault(name, set()).add(ns + "." + c)
    return g

cmd = sys.argv[1]
if cmd == "list":
    print("\n".join(sorted(groups())))
elif cmd == "classes":
    print(" ".join("-class " + c for c in sorted(groups()[sys.argv[2]])))
else:
    passed = failed = skipped = 0
    for f in glob.glob("tests/bin/results-*.xml"):
        for a in ET.parse(f).getroot().iter("assembly"):
            passed += int(a.get("passed")); failed += int(a.get("failed")); skipped += int(a.get("skipped"))
        for t in ET.parse(f).getroot().iter("test"):
            if t.get("result") == "Fail":
                print("failed:", t.get("name"), (t.findtext("failure/message") or "").strip()[:300])
    print(f"{passed} passed, {failed} failed, {skipped} skipped")
