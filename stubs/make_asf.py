#!/usr/bin/env python3
"""Stand-in media for the Silverlight stand-in: writes a header-only ASF file (.wmv/.wma), the
header objects that MediaElement reads and an empty Data Object, decodable by nothing.
Usage: make_asf.py OUT SECONDS video|audio [SECONDS:TYPE:TEXT ...]
Layouts and GUIDs from the ASF specification."""
import struct
import sys
import uuid


def guid(text):
    return uuid.UUID(text).bytes_le


def obj(object_id, body):
    return guid(object_id) + struct.pack("<Q", 24 + len(body)) + body


def wstring(text):
    data = (text + "\0").encode("utf-16-le")
    return struct.pack("<H", len(data) // 2) + data


def main(out, seconds, kind, *markers):
    file_id = uuid.uuid5(uuid.NAMESPACE_URL, out).bytes_le
    preroll_ms = 3000
    play = (int(float(seconds) * 1000) + preroll_ms) * 10000
    file_properties = obj("8CABDCA1-A947-11CF-8EE4-00C00C205365", file_id
                          + struct.pack("<QQQQQQIIII", 0, 0, 0, play, play, preroll_ms, 2, 0, 0, 0))
    if kind == "video":
        bitmap = struct.pack("<IiiHHIIiiII", 40, 320, 240, 1, 24, 0x33564D57, 0, 0, 0, 0, 0)
        specific = struct.pack("<IIBH", 320, 240, 2, len(bitmap)) + bitmap
        stream_type = "BC19EFC0-5B4D-11CF-A8FD-00805F5C442B"
    else:
        specific = struct.pack("<HHIIHHH", 0x161, 2, 44100, 16000, 2048, 16, 0)
        stream_type = "F8699E40-5B4D-11CF-A8FD-00805F5C442B"
    stream_properties = obj("B7DC0791-A9B7-11CF-8EE6-00C00C205365", guid(stream_type)
                            + guid("20FB5700-5B55-11CF-A8FD-00805F5C442B")
                            + struct.pack("<QIIHI", 0, len(specific), 0, 1, 0) + specific)
    objects = [file_properties, stream_properties]
    commands = [m.split(":", 2) for m in markers]
    if commands:
        types = sorted({c[1] for c in commands})
        body = guid("4B1ACBE3-100B-11D0-A39B-00A0C90348F6") + struct.pack("<HH", len(commands), len(types))
        body += b"".join(wstring(t) for t in types)
        for time, kind_name, text in commands:
            body += struct.pack("<IH", int(float(time) * 1000), types.index(kind_name)) + wstring(text)
        objects.append(obj("1EFB1A30-0B62-11D0-A39B-00A0C90348F6", body))
    headers = b"".join(objects)
    header = obj("75B22630-668E-11CF-A6D9-00AA0062CE6C", struct.pack("<IBB", len(objects), 1, 2) + headers)
    data = obj("75B22636-668E-11CF-A6D9-00AA0062CE6C", file_id + struct.pack("<QH", 0, 0x0101))
    with open(out, "wb") as f:
        f.write(header + data)


if __name__ == "__main__":
    main(*sys.argv[1:])
