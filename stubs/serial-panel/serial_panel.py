#!/usr/bin/env python3
"""Stand-in for a lighting panel on a serial port (not the device): a pseudo-terminal that answers the
text commands of FrescoService's Legacy/FSConnectionPanel. It prints the terminal's path on its first
line, or links it to the path given with --link; FSConnectionPanel.Connect takes that path.

Commands (one per line):  I                      -> "S <long8> <short> <type>" per module
  G <short> <param...>   -> "G <short> <param...> <value>"     S <short> <param...> <value> -> echo
  F <long> 1|0, R <long> <short>, DMX <n>        -> no reply (R reassigns the module's short address)
  D S <long> -> echo;  D <long> <size> <addr> <data+checksum> -> "D A <addr as 8 hex>";  D D -> end
"""
import argparse, os, pty, sys, tty

parser = argparse.ArgumentParser()
parser.add_argument("--module", action="append", default=[],
                    help="LONG:SHORT:TYPE in hex, e.g. 0012ABCD:5:DIM (repeatable)")
parser.add_argument("--link", help="make a symbolic link to the terminal here")
args = parser.parse_args()

modules = {}  # long address -> [short address, type]
for spec in args.module or ["0012ABCD:5:DIM"]:
    long_address, short_address, kind = spec.split(":")
    modules[int(long_address, 16)] = [int(short_address, 16), kind]
parameters = {}  # (short address, parameter) -> value
downloads = {}   # long address -> list of (address, data) records received

master, slave = pty.openpty()
tty.setraw(slave)  # kept open, so the terminal lives on while the program closes and reopens it
path = os.ttyname(slave)
if args.link:
    if os.path.lexists(args.link):
        os.remove(args.link)
    os.symlink(path, args.link)
print(path, flush=True)


def reply(line):
    os.write(master, (line + "\n").encode("ascii"))


def record_ok(size, address, data_and_checksum):
    """The S-record checksum: the ones' complement of the low byte of the sum of count, address and data."""
    raw = bytes.fromhex(size + address + data_and_checksum)
    return len(raw) == raw[0] + 1 and (sum(raw[:-1]) + raw[-1]) & 0xFF == 0xFF


def handle(words):
    if words == ["I"]:
        for long_address, (short_address, kind) in sorted(modules.items()):
            reply(f"S {long_address:08X} {short_address:X} {kind}")
    elif words[0] == "G" and len(words) >= 3:
        reply(" ".join(words + [parameters.get((int(words[1], 16), " ".join(words[2:])), "0")]))
    elif words[0] == "S" and len(words) >= 4:
        parameters[(int(words[1], 16), " ".join(words[2:-1]))] = words[-1]
        reply(" ".join(words))
    elif words[0] == "R" and len(words) == 3 and int(words[1], 16) in modules:
        modules[int(words[1], 16)][0] = int(words[2], 16)
    elif words[0] == "D" and len(words) == 3 and words[1] == "S":
        if int(words[2], 16) in modules:
            downloads[int(words[2], 16)] = []
            reply(" ".join(words))
    elif words[0] == "D" and len(words) == 5 and int(words[1], 16) in downloads:
        if record_ok(words[2], words[3], words[4]):
            downloads[int(words[1], 16)].append((words[3], words[4][:-2]))
            reply(f"D A {int(words[3], 16):08X}")
        else:
            reply("D E")
    elif words == ["D", "D"]:
        for long_address, records in downloads.items():
            print(f"downloaded {len(records)} records to {long_address:08X}", flush=True)
        downloads.clear()
    # F (find), DMX and unknown commands get no reply


buffer = b""
while True:
    try:
        chunk = os.read(master, 4096)
    except OSError:
        break
    if not chunk:
        break
    buffer += chunk
    while b"\n" in buffer:
        line, buffer = buffer.split(b"\n", 1)
        words = line.decode("ascii", "replace").strip().split()
        if words:
            handle(words)
