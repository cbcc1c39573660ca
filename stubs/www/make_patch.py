#!/usr/bin/env python3
# Builds the update server's patch: zips patch-src/ into patch/win/patch2.zip and writes its size
# and MD5 into win/1/updateinfo.xml (badmd5/ gets the size only: its MD5 stays wrong on purpose).
# --port N first rewrites every 127.0.0.1:<port> in the .xml files here to N (for a server on
# another port; the tests run it on a copy of this folder).
import hashlib, os, re, sys, zipfile

here = os.path.dirname(os.path.abspath(__file__))

def rewrite(path, pattern, repl):
    with open(path, encoding="utf-8") as f:
        text = f.read()
    with open(path, "w", encoding="utf-8") as f:
        f.write(re.sub(pattern, repl, text))

def main(argv):
    if len(argv) == 2 and argv[0] == "--port":
        for root, _, files in os.walk(here):
            for name in files:
                if ".xml" in name:
                    rewrite(os.path.join(root, name), r"127\.0\.0\.1:\d+", "127.0.0.1:" + argv[1])
    elif argv:
        sys.exit("usage: make_patch.py [--port N]")

    src = os.path.join(here, "patch-src")
    zip_path = os.path.join(here, "patch", "win", "patch2.zip")
    os.makedirs(os.path.dirname(zip_path), exist_ok=True)
    with zipfile.ZipFile(zip_path, "w", zipfile.ZIP_DEFLATED) as z:
        for root, _, files in sorted(os.walk(src)):
            for name in sorted(files):
                path = os.path.join(root, name)
                # A fixed date keeps the zip, and so its MD5, the same from build to build.
                info = zipfile.ZipInfo(os.path.relpath(path, src).replace(os.sep, "/"), (2020, 1, 1, 0, 0, 0))
                info.compress_type = zipfile.ZIP_DEFLATED
                with open(path, "rb") as f:
                    z.writestr(info, f.read())

    data = open(zip_path, "rb").read()
    md5 = hashlib.md5(data).hexdigest()
    for info, with_md5 in (("win/1/updateinfo.xml", True), ("badmd5/win/1/updateinfo.xml", False)):
        path = os.path.join(here, info)
        rewrite(path, r"<PatchSize>\d*</PatchSize>", "<PatchSize>%d</PatchSize>" % len(data))
        if with_md5:
            rewrite(path, r"<MD5>\w*</MD5>", "<MD5>%s</MD5>" % md5)
    print("%s: %d bytes, MD5 %s" % (zip_path, len(data), md5))

if __name__ == "__main__":
    main(sys.argv[1:])
