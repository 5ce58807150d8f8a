#!/usr/bin/env python3
"""Writes ZoneN.xnb (what InfernoZoneReader reads) from zoneN.txt, N = 0..4.

Run: python3 makezones.py   (in this folder; it reads zone*.txt beside it)

zoneN.txt: '#' lines are comments.
  zone ID
  intro ... end               intro pages, '+' between pages
  map N | bonus               a map block (maps 1..N in order, bonus = level 99):
    name 1 / time 6000 (1/50 s) / id 1 / start X Y up|right|down|left
    descriptor ... end        heading, then lines
    grid ... end              one character per cell (MAP below)
    object X Y NAME           (OBJECTS below), one per line
Track cells open towards neighbours that accept them: '#' and '~' any side,
'-' and '=' left/right only, '|' and '!' up/down only; exit and beams are fixed.
"""
import glob
import os
import struct

MAP = {'.': 0, '@': 31, 'R': 35, 'Y': 38, 'G': 41, 'B': 44,
       '^': 58, '>': 59, 'v': 60, '<': 61, 'W': 63}
MAP.update({str(d): 50 + d for d in range(8)})                     # eight-way guns by direction
MAP.update({chr(ord('a') + i): 106 + i for i in range(11)})        # boss tiles 106-116
TRACK = {'#': 15, '-': 10, '|': 5, '~': 15, '=': 10, '!': 5}      # allowed sides: 1 up 2 right 4 down 8 left
FIXED = {'@': 8, 'R': 10, 'Y': 10, 'G': 10, 'B': 10}
DIRS = ['up', 'right', 'down', 'left']

OBJECTS = {'key-red': 17, 'key-yellow': 18, 'key-green': 19, 'key-blue': 20, 'shield': 21,
           'coolant': 22, 'thruster': 23, 'extinguisher': 24, 'laser': 25, 'ammo': 26,
           'armour': 38, 'energy1': 39, 'energy2': 40, 'exit2': 49, 'armour2': 50}
OBJECTS.update({'part%d' % (i + 1): 27 + i for i in range(11)})
OBJECTS.update({'turn-' + d: 41 + i for i, d in enumerate(DIRS)})
for t in range(1, 6):
    for i, d in enumerate(DIRS):
        OBJECTS['robot%d-%s' % (t, d)] = (45 if t == 5 else t * 4 - 3) + i


def u7(n):
    out = b''
    while n >= 0x80:
        out += bytes([n & 0x7f | 0x80])
        n >>= 7
    return out + bytes([n])


def i32(n):
    return struct.pack('<i', n)


def text(s):
    data = s.encode('utf-8')
    return u7(len(data)) + data


def strings(lines):
    return i32(len(lines)) + b''.join(text(s) for s in lines)


def tiles(grid):
    h, w = len(grid), len(grid[0])
    sides = {c: m for c, m in list(TRACK.items()) + list(FIXED.items())}
    cells = [[0] * w for _ in range(h)]
    for y in range(h):
        for x in range(w):
            c = grid[y][x]
            if c not in sides:
                cells[y][x] = MAP[c]
                continue
            assert 0 < x < w - 1 and 0 < y < h - 1, 'track on the outer ring at %d,%d' % (x, y)
            open_ = 0
            for bit, back, dx, dy in ((1, 4, 0, -1), (2, 8, 1, 0), (4, 1, 0, 1), (8, 2, -1, 0)):
                if sides[c] & bit and sides.get(grid[y + dy][x + dx], 0) & back:
                    open_ |= bit
            if c in FIXED:
                assert open_ == FIXED[c], 'unconnected %s at %d,%d' % (c, x, y)
                cells[y][x] = MAP[c]
            else:
                assert open_, 'isolated track at %d,%d' % (x, y)
                cells[y][x] = open_ + (15 if c in '#-|' else 0)
    return cells


def layer(cells):
    # Row by row, as InfernoZoneReader reads it
    return b''.join(i32(v) for row in cells for v in row)


def build_map(m):
    grid = m['grid']
    assert len(set(len(row) for row in grid)) == 1, 'ragged grid'
    w, h = len(grid[0]), len(grid)
    objects = [[0] * w for _ in range(h)]
    for x, y, name in m['objects']:
        assert grid[y][x] in TRACK, 'object %s off the track at %d,%d' % (name, x, y)
        objects[y][x] = OBJECTS[name]
    x, y, d = m['start']
    assert grid[y][x] in TRACK, 'start off the track'
    return (text(m['name']) + i32(m['time']) + i32(m['id']) + strings(m['descriptor']) +
            i32(x) + i32(y) + i32(['down', 'left', 'up', 'right'].index(d)) +
            i32(w) + i32(h) + layer(tiles(grid)) + layer(objects))


def parse(path):
    zone = {'intro': [], 'maps': [], 'bonus': None}
    lines = iter(open(path).read().split('\n'))
    current = None
    for line in lines:
        words = line.split()
        if not words or line.startswith('#'):
            continue
        key = words[0]
        if key in ('intro', 'descriptor', 'grid'):
            block = []
            for line in lines:
                if line.strip() == 'end':
                    break
                block.append(line.strip() if key == 'grid' else line.rstrip())
            (zone if key == 'intro' else current)[key] = block
        elif key == 'zone':
            zone['id'] = int(words[1])
        elif key in ('map', 'bonus'):
            current = {'objects': []}
            if key == 'map':
                assert int(words[1]) == len(zone['maps']) + 1, 'maps out of order'
                zone['maps'].append(current)
            else:
                zone['bonus'] = current
        elif key == 'name':
            current['name'] = words[1]
        elif key in ('time', 'id'):
            current[key] = int(words[1])
        elif key == 'start':
            current['start'] = (int(words[1]), int(words[2]), words[3])
        elif key == 'object':
            current['objects'].append((int(words[1]), int(words[2]), words[3]))
        else:
            raise ValueError('%s: unknown line: %s' % (path, line))
    return zone


def build_zone(zone):
    data = i32(len(zone['maps'])) + i32(zone['id']) + strings(zone['intro'])
    data += b''.join(build_map(m) for m in zone['maps'])
    data += b'\x01' + build_map(zone['bonus']) if zone['bonus'] else b'\x00'
    # XNB: DesktopGL, version 5, uncompressed; one type reader; no shared resources; object of reader 1
    body = u7(1) + text('Inferno.InfernoZoneReader, Inferno') + i32(0) + u7(0) + u7(1) + data
    return b'XNB' + b'd' + bytes([5, 0]) + i32(10 + len(body)) + body


if __name__ == '__main__':
    folder = os.path.dirname(os.path.abspath(__file__))
    for path in sorted(glob.glob(os.path.join(folder, 'zone*.txt'))):
        out = os.path.join(folder, 'Zone' + os.path.basename(path)[4:-4] + '.xnb')
        with open(out, 'wb') as f:
            f.write(build_zone(parse(path)))
        print(out)
