#!/usr/bin/env bash
# Stand-in for the non-free fonts the certificate job names ("Microsoft YaHei", "NSimSun"; msyh.ttc, simsun.ttc):
# placeholders made from Debian's WenQuanYi Micro Hei, renamed with fontTools, installed as system fonts
# (/usr/share/fonts/truetype/zaltavan-placeholders) and written as .ttc files into the fonts folder given as $1.
set -e
FONTS_DIR="${1:?usage: make-fonts.sh <fonts folder>}"
SYSTEM_DIR=/usr/share/fonts/truetype/zaltavan-placeholders
SOURCE=/usr/share/fonts/truetype/wqy/wqy-microhei.ttc
mkdir -p "$FONTS_DIR"
if [ -f "$SYSTEM_DIR/msyh.ttf" ] && [ -f "$SYSTEM_DIR/nsimsun.ttf" ] && [ -f "$FONTS_DIR/msyh.ttc" ] && [ -f "$FONTS_DIR/simsun.ttc" ]; then
  exit 0
fi
if [ ! -f "$SOURCE" ] || ! /usr/bin/python3 -c 'import fontTools' 2>/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq fonts-wqy-microhei python3-fonttools >/dev/null
fi
mkdir -p "$SYSTEM_DIR"
/usr/bin/python3 - "$SOURCE" "$SYSTEM_DIR" "$FONTS_DIR" <<'PY'
import os, sys
from fontTools.ttLib import TTFont, TTCollection

source, system_dir, fonts_dir = sys.argv[1:4]

def renamed(family):
    font = TTFont(source, fontNumber=0)
    name = font["name"]
    name.names = [r for r in name.names if r.nameID not in (1, 3, 4, 6, 16, 17)]
    postscript = family.replace(" ", "") + "-Regular"
    for name_id, value in ((1, family), (3, postscript), (4, family), (6, postscript), (16, family), (17, "Regular")):
        name.setName(value, name_id, 3, 1, 0x409)
        name.setName(value, name_id, 1, 0, 0)
    return font

renamed("Microsoft YaHei").save(os.path.join(system_dir, "msyh.ttf"))
renamed("NSimSun").save(os.path.join(system_dir, "nsimsun.ttf"))
for file_name, families in (("msyh.ttc", ("Microsoft YaHei", "Microsoft YaHei UI")), ("simsun.ttc", ("SimSun", "NSimSun"))):
    collection = TTCollection()
    collection.fonts = [renamed(family) for family in families]
    collection.save(os.path.join(fonts_dir, file_name))
PY
