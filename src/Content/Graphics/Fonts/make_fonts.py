#!/usr/bin/python3
# Makes the TextRenderer glyph sheets Small.png (8x14 cells) and Big.png
# (16x16 cells) from DejaVu Sans Mono Bold (Debian fonts-dejavu-core).
# 16 glyphs a row, characters 32..255 (Latin-1) in order. Glyphs are white on
# transparent (the game's content manager premultiplies), so the Color tints them.
from PIL import Image, ImageDraw, ImageFont

FONT = "/usr/share/fonts/truetype/dejavu/DejaVuSansMono-Bold.ttf"

def sheet(name, cell_w, cell_h, size, stretch):
    font = ImageFont.truetype(FONT, size)
    ascent, descent = font.getmetrics()
    advance = int(round(font.getlength("M")))
    out = Image.new("LA", (16 * cell_w, 14 * cell_h))
    for i in range(224):
        if 127 <= 32 + i < 160:
            continue  # control characters stay blank
        glyph = Image.new("L", (advance, ascent + descent))
        ImageDraw.Draw(glyph).text((0, 0), chr(32 + i), font=font, fill=255)
        w = cell_w if stretch else advance
        glyph = glyph.resize((w, cell_h), Image.LANCZOS)
        cell = Image.merge("LA", (Image.new("L", glyph.size, 255), glyph))
        out.paste(cell, ((i % 16) * cell_w + (cell_w - w) // 2, (i // 16) * cell_h))
    out.save(name, optimize=True)

sheet("Small.png", 8, 14, 13, False)
sheet("Big.png", 16, 16, 15, True)
