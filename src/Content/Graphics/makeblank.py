#!/usr/bin/python3
# Writes the blank (transparent) placeholder PNGs for the screens' art, sized for the
# layout code that steps by or centres on them (the Fonts sheets are made elsewhere).
# The A, B, X and Y buttons carry their letter: passcodes are shown as rows of them.
# What the code draws as information is a plain opaque block: the menu cursor and the
# HUD icons white (the code tints them), the sprite sheets one colour a sheet, and the
# map tiles one colour per kind of cell that TileManager's table gives them.
import os, re
from PIL import Image, ImageDraw, ImageFont

SIZES = {
    "TitleScreen": (640, 512),   # stretched between the tickers
    "TitleScroller": (64, 2),    # two rows per ticker: 512 - 2 * 2 = 508, titleOffsets[3]
    "advert": (640, 98),         # 508 - 2 * 2 - 98 = 406, titleOffsets[2]
    "InfernoLogo": (384, 64),    # menus start below it
    "MenuIndicator": (16, 16),
    "PanelMock": (640, 64),      # the HUD panel GameInfo points at
    "VisualBlob": (16, 16),
    "LineBit": (2, 2),
    "GameInfoArrow": (12, 12),
    "Story_0": (192, 192), "Story_1": (192, 192), "Story_2": (192, 192),
    "Story_3": (192, 192), "Story_4": (192, 192),
    "EndPic1": (256, 128), "EndPic2": (256, 128), "EndPic3": (256, 128),
    "EndPic4": (256, 128), "EndPic5": (256, 128),
    "Panel/Background": (640, 64),
    "Panel/Armour": (16, 16), "Panel/Key": (16, 16),   # armour layers step by 16, keys by 20
    "Panel/Shield": (32, 32), "Panel/Turbo": (32, 32),
    "Panel/Extinguisher": (32, 32), "Panel/Laser": (32, 32),
    # TileManager's sheets: cells of the size its Get...Texture cuts, counted along the rows
    "Tiles/Frame": (448, 32),       # 14 blocks of 32
    "Tiles/MiniMap": (256, 48),     # 48 cells of 16
    "Tiles/Objects": (512, 128),    # 64 objects of 32
    "Tiles/Ship": (128, 96),        # 3 rows of 4 directions, 32
    "Tiles/Robots": (192, 240),     # 5 types of 4 directions, 48
    "Tiles/Foam": (384, 144),       # 3 extinguishers of 8 frames, 48
    "Tiles/Bullets": (64, 160),     # 5 types of 2, 32
    "Tiles/Bonus": (384, 192),      # 4 scores of 8 frames, 48
    "Tiles/Explosions": (384, 192), # 4 types of 8 frames, 48
    "Tiles/EndAnims": (1536, 480),  # 5 anims of 12 frames, 128x96
}
for zone in range(1, 6):
    SIZES["Tiles/Zone%d" % zone] = (1024, 1216)   # 64 px: tiles 0-255, then lava frames 1-3
for name in ("GameA", "GameB", "GameX", "GameY", "GameDPad", "GameStick"):
    SIZES["Buttons/" + name] = (22, 22)   # centred on 14-high small text, passcodes step by Width + 4
for name in ("MenuA", "MenuB", "MenuX", "MenuY", "MenuBlank"):
    SIZES["Buttons/" + name] = (32, 32)   # passcode letters step by 32

here = os.path.dirname(os.path.abspath(__file__))
for name, size in SIZES.items():
    path = os.path.join(here, name + ".png")
    os.makedirs(os.path.dirname(path), exist_ok=True)
    Image.new("LA", size).save(path, optimize=True)

def block(name, colour):
    Image.new("RGB", SIZES[name], colour).save(os.path.join(here, name + ".png"), optimize=True)

for name in ("MenuIndicator", "Panel/Armour", "Panel/Key", "Panel/Shield", "Panel/Turbo",
             "Panel/Extinguisher", "Panel/Laser"):
    block(name, "white")
block("Tiles/Ship", (0, 255, 255))
block("Tiles/Robots", (255, 140, 190))
block("Tiles/Objects", (170, 255, 170))
block("Tiles/Bullets", (255, 255, 150))

# Colour by minimap cell (GetMiniMapTexture): 1-15 track, 16 exit, 17-31 lava, 32 beam off,
# 33-36 red, yellow, green, blue beams, 37 gun, 38 dead gun, 39 wall, 40 boss, 41 dead boss,
# 42 open exit (the open exit flashes between 31 and 32), 44-47 the craft
TRACK, LAVA = (96, 96, 96), (255, 96, 0)
KINDS = {cell: TRACK for cell in range(1, 16)}
KINDS.update({cell: LAVA for cell in range(17, 32)})
KINDS.update({16: (0, 128, 128), 32: TRACK, 33: (210, 0, 0), 34: (240, 220, 0), 35: (0, 180, 0),
              36: (0, 70, 255), 37: (255, 0, 255), 38: (110, 0, 110), 39: (140, 100, 60),
              40: (160, 90, 255), 41: (70, 45, 110), 42: (0, 255, 200)})
KINDS.update({cell: (255, 255, 255) for cell in range(44, 48)})

def cells(name, cell, colours):
    sheet = Image.new("RGBA", SIZES[name])
    columns = sheet.width // cell
    for index, colour in colours.items():
        x, y = (index % columns) * cell, (index // columns) * cell
        sheet.paste(colour + (255,), (x, y, x + cell, y + cell))
    sheet.save(os.path.join(here, name + ".png"), optimize=True)

cells("Tiles/MiniMap", 16, KINDS)
# TileManager's table: { tile, ..., mapTile }; lava frames 1-3 are cells 240 + frame * 16 + tile
source = open(os.path.join(here, "..", "..", "TileManager.cs")).read()
tiles = {}
for row in re.findall(r"^\s*\{\s*(\d+),[^}]*?(\d+)\s*\},", source, re.M):
    tile, mapTile = int(row[0]), int(row[1])
    if mapTile:
        tiles[tile] = KINDS[mapTile]
        if tile < 16:
            for frame in range(1, 4):
                tiles[240 + frame * 16 + tile] = LAVA
for zone in range(1, 6):
    cells("Tiles/Zone%d" % zone, 64, tiles)

FONT = "/usr/share/fonts/truetype/dejavu/DejaVuSansMono-Bold.ttf"
COLOURS = {"A": (40, 170, 40), "B": (200, 40, 40), "X": (40, 80, 220), "Y": (210, 180, 0)}
for kind, size in (("Game", 22), ("Menu", 32)):
    for letter, colour in COLOURS.items():
        button = Image.new("RGBA", (size, size))
        draw = ImageDraw.Draw(button)
        draw.ellipse((0, 0, size - 1, size - 1), fill=colour)
        draw.text((size / 2, size / 2), letter, font=ImageFont.truetype(FONT, size * 2 // 3), fill="white", anchor="mm")
        button.save(os.path.join(here, "Buttons", kind + letter + ".png"), optimize=True)
