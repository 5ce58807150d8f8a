#!/usr/bin/python3
# Writes the blank (transparent) placeholder PNGs for the screens' art, sized for the
# layout code that steps by or centres on them (the Tiles, Fonts and Panel sheets are made elsewhere).
# The A, B, X and Y buttons carry their letter: passcodes are shown as rows of them.
import os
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
}
for name in ("GameA", "GameB", "GameX", "GameY", "GameDPad", "GameStick"):
    SIZES["Buttons/" + name] = (22, 22)   # centred on 14-high small text, passcodes step by Width + 4
for name in ("MenuA", "MenuB", "MenuX", "MenuY", "MenuBlank"):
    SIZES["Buttons/" + name] = (32, 32)   # passcode letters step by 32

here = os.path.dirname(os.path.abspath(__file__))
for name, size in SIZES.items():
    path = os.path.join(here, name + ".png")
    os.makedirs(os.path.dirname(path), exist_ok=True)
    Image.new("LA", size).save(path, optimize=True)

FONT = "/usr/share/fonts/truetype/dejavu/DejaVuSansMono-Bold.ttf"
COLOURS = {"A": (40, 170, 40), "B": (200, 40, 40), "X": (40, 80, 220), "Y": (210, 180, 0)}
for kind, size in (("Game", 22), ("Menu", 32)):
    for letter, colour in COLOURS.items():
        button = Image.new("RGBA", (size, size))
        draw = ImageDraw.Draw(button)
        draw.ellipse((0, 0, size - 1, size - 1), fill=colour)
        draw.text((size / 2, size / 2), letter, font=ImageFont.truetype(FONT, size * 2 // 3), fill="white", anchor="mm")
        button.save(os.path.join(here, "Buttons", kind + letter + ".png"), optimize=True)
