#!/usr/bin/env python3
# Writes silent XACT placeholders (GameAudio.xgs, Wave Bank.xwb, Sound Bank.xsb) in
# the layout MonoGame's AudioEngine, WaveBank and SoundBank read: one wave of 0.05 s
# silence, one cue per name in AudioManager's sounds and tunes. Music loops; sound
# effects and the four jingles LevelEnd/MenuScreen wait on play once.
import os, struct

SOUNDS = ("Bump ExitActivated Explo Fire FireLastBullet Laser Pickup2 Pickup PickupAmmo PickupEnergy "
          "PickupKey PickupLaser PickupLife PickupPower PickupShield PickupSpeedup PickupTime RobotBump "
          "Teleport FireMega1 FireMega2 Plink TimeAlarm").split()
JINGLES = "GameOver HighScore LevelComplete BonusComplete".split()
MUSIC = ("TitleMusic Zone1Intro Zone1Music Zone2Intro Zone2Music Zone3Intro Zone3Music Zone4Intro "
         "Zone4Music Zone5Intro Zone5Music TimeWarning EndMusic").split()
CATEGORIES = ["Global", "Default", "Music"]
VOLUME = 0xb4  # 0 dB
RATE, SAMPLES = 22050, 1103
here = os.path.dirname(os.path.abspath(__file__))

def save(name, data):
    with open(os.path.join(here, name), "wb") as f:
        f.write(data)

# Settings: categories only (no variables, RPCs or DSP)
names = b"".join(n.encode() + b"\0" for n in CATEGORIES)
cats = b"".join(struct.pack("<BHHBHBB", 0xff, 0, 0, 0, 0, VOLUME, 2 | (n == "Music")) for n in CATEGORIES)
head = struct.pack("<4sHHHIIB7H11I", b"XGSF", 45, 42, 0, 0, 0, 3, len(CATEGORIES), 0, 0x16, 0x16, 0, 0, 0,
                   77, 0, 0, 0, 0, 0, 77 + len(cats), 0, 0, 0, 0)
save("GameAudio.xgs", head + cats + names)

# Wave bank: version 46, five segments (bank data, entry metadata, seek tables, names, wave data)
wave = bytes(SAMPLES * 2)
fmt = 0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31  # PCM, mono, 22050 Hz, block align 2, 16 bit
segments = struct.pack("<10i", 52, 96, 148, 24, 0, 0, 0, 0, 172, len(wave))
bank = struct.pack("<ii64siiiiQ", 0, 1, b"Wave Bank", 24, 64, 4, 0, 0)
entry = struct.pack("<6I", SAMPLES << 4, fmt, 0, len(wave), 0, 0)
save("Wave Bank.xwb", struct.pack("<4sii", b"WBND", 46, 44) + segments + bank + entry + wave)

# Sound bank: every cue is a simple cue pointing at one of three sounds on track 0 of wave bank 0
cues = SOUNDS + JINGLES + MUSIC
cueNames = b"".join(n.encode() + b"\0" for n in cues)
simpleCues = 74 + 64
waveBankNames = simpleCues + 5 * len(cues)
soundEffect = waveBankNames + 64
soundJingle = soundEffect + 12
soundMusic = soundJingle + 12
clip = soundMusic + 19
cueNamesAt = clip + 17
head = struct.pack("<4sHHHIIBHHHHBHHH10I", b"SDBK", 45, 43, 0, 0, 0, 3, len(cues), 0, 0xffff, len(cues), 1, 3,
                   len(cueNames), 0, simpleCues, 0, cueNamesAt, 0, 0, 0, waveBankNames, 0, 0, soundEffect)
table = b"".join(struct.pack("<BI", 4, soundEffect if n in SOUNDS else soundJingle if n in JINGLES else soundMusic)
                 for n in cues)
simple = lambda category: struct.pack("<BHBhBHHB", 0, category, VOLUME, 0, 0, 0, 0, 0)
music = struct.pack("<BHBhBHB", 1, 2, VOLUME, 0, 0, 0, 1) + struct.pack("<BII", VOLUME, clip, 0)
playWave = struct.pack("<B IH BBHBBHH", 1, 1, 0, 0, 0, 0, 0, 255, 0, 0)  # one PlayWave event, loops forever
save("Sound Bank.xsb", head + struct.pack("<64s", b"Sound Bank") + table + struct.pack("<64s", b"Wave Bank")
     + simple(1) + simple(2) + music + playWave + cueNames)
