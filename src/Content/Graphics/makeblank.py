#!/usr/bin/python3
# Writes the blank (transparent) placeholder PNGs for the screens' art, sized for the
# layout code that steps by or centres on them (the Tiles, Fonts and Panel sheets are made elsewhere).
import os
from PIL import Image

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
