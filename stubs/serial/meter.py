#!/usr/bin/env python3
"""Stand-in for the serial light meters (CR-250, Photo Research PR-6xx, PM5639): not the makers'
code. It opens a pseudo-terminal, links it at PATH (the port name given to the driver), prints
"ready PATH ..." and answers as the meter named, measuring the light STANDIN_XYZ=X,Y,Z (cd/m2;
unset is darkness), read at each measurement.

    meter.py cr250|pr|pm5639 PATH [MODEL]

MODEL is the model a CR-250 reports (default CR-250). For pr the ready line ends with the
STANDIN_SERIAL_PORTS value through which the System.Management stand-in lists the port.
"""
import os, pty, select, signal, sys, time, tty


def light():
    value = os.environ.get("STANDIN_XYZ", "")
    return [float(v) for v in value.split(",")] if value else [0.0, 0.0, 0.0]


def xyY():
    X, Y, Z = light()
    s = X + Y + Z
    return (X / s if s else 0.0), (Y / s if s else 0.0), Y


class Cr250:
    """Lines "CMD [FUNC [PARAM]]"; replies "OK|ER:0:COMMAND:RESULT", RC lists follow as "ID,Name".
    In darkness "RM xy" answers ER: the light has no chromaticity."""
    CHOICES = {"ExposureMode": ["Auto", "Manual"], "Speed": ["Slow", "Normal", "Fast"], "SyncMode": ["None", "Internal", "External"]}

    def __init__(self, model):
        self.model, self.settings, self.measured = model, {}, None

    def line(self, text):
        words = text.split()
        if not words:
            return ""
        cmd, func = " ".join(words[:2]), words[1] if len(words) > 1 else ""
        if text == "RC Model":
            return "OK:0:%s:%s\n" % (cmd, self.model)
        if words[0] == "RC" and func in self.CHOICES:
            items = self.CHOICES[func]
            return "OK:0:%s:%d\n" % (cmd, len(items)) + "".join("%d,%s\n" % i for i in enumerate(items))
        if words[0] == "SM" and len(words) == 3:
            choices = self.CHOICES.get(func)
            if choices is not None and not (words[2].isdigit() and int(words[2]) < len(choices)):
                return "ER:1:%s:%s\n" % (cmd, words[2])
            self.settings[func] = words[2]
            return "OK:0:%s:%s\n" % (cmd, words[2])
        if text == "M":
            self.measured = xyY()
            return "OK:0:M:0\n"
        if words[0] == "RM" and self.measured and (func == "Y" or func == "xy" and sum(self.measured[:2]) > 0):
            x, y, Y = self.measured
            return "OK:0:%s:%s\n" % (cmd, "%.4f,%.4f" % (x, y) if func == "xy" else "%.4f" % Y)
        return "ER:1:%s:0\n" % cmd


class PhotoResearch:
    """PHOTO (no terminator) enters remote mode; then lines: PHOTO, C, D111, M2, Q."""

    def __init__(self, model):
        self.remote, self.sequence = False, 0

    def text(self, buffer):
        if not self.remote:
            if buffer.endswith("PHOTO"):
                self.remote = True
                return "", ""
            return "", buffer[-5:]
        *lines, rest = buffer.split("\n")
        return "".join(self.line(l.strip()) for l in lines), rest

    def line(self, text):
        if text in ("PHOTO", "C"):
            return "0000\n"
        if text == "D111":
            return "00000,PR-655\n"
        if text == "M2":
            self.sequence += 1
            return "00000,%d,%s\n" % (self.sequence, ",".join("%.3e" % v for v in light()))
        if text == "Q":
            self.remote = False
            return ""
        return "-1\n" if text else ""


class Pm5639:
    """After XY;MC it sends X,Y,Z lines ended by CR LF, ten a second."""

    def __init__(self, model):
        self.streaming = False

    def line(self, text):
        if text.strip() == "XY;MC":
            self.streaming = True
        return ""

    def tick(self):
        return "%.4f,%.4f,%.4f\r\n" % tuple(light()) if self.streaming else ""


def main():
    if len(sys.argv) < 3 or sys.argv[1] not in ("cr250", "pr", "pm5639"):
        sys.exit(__doc__)
    kind, path = sys.argv[1], sys.argv[2]
    meter = {"cr250": Cr250, "pr": PhotoResearch, "pm5639": Pm5639}[kind](sys.argv[3] if len(sys.argv) > 3 else "CR-250")
    master, slave = pty.openpty()
    tty.setraw(slave)
    os.set_blocking(master, False)
    if os.path.lexists(path):
        os.remove(path)
    os.symlink(os.ttyname(slave), path)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    extra = " STANDIN_SERIAL_PORTS=%s=PR Instrument 655" % path if kind == "pr" else ""
    print("ready %s%s" % (path, extra), flush=True)
    buffer, next_tick = "", time.monotonic()
    try:
        while True:
            readable, _, _ = select.select([master], [], [], 0.05)
            out = ""
            if readable:
                buffer += os.read(master, 4096).decode("ascii", "replace")
                if isinstance(meter, PhotoResearch):
                    out, buffer = meter.text(buffer)
                else:
                    buffer = buffer.replace("\r", "\n")
                    *lines, buffer = buffer.split("\n")
                    out = "".join(meter.line(l.strip()) for l in lines)
            if isinstance(meter, Pm5639) and time.monotonic() >= next_tick:
                out, next_tick = out + meter.tick(), next_tick + 0.1
            if out:
                try:
                    os.write(master, out.encode("ascii"))
                except BlockingIOError:
                    pass
    finally:
        if os.path.islink(path):
            os.remove(path)


if __name__ == "__main__":
    main()
