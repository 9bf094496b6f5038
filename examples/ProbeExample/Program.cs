/*
 * Main builds one IProbe by name, polls isConnected up to five times, then runs init, calibration
 * only when needCalinration asks for it, one read and Close, printing each result as it comes. The
 * device-specific work is all inside the probe classes.
 */
using System;
using System.Threading;
using YokozunaProbe;

// Creates the probe driver named on the command line, connects it and takes one reading:
//   ProbeExample dummy | eyeone | specbos1211 | spectraval1501 | cs200 | sdk2 | ca200 | pr [average]
//   ProbeExample k10 COMn [average] | cr250 PORT [average] | pm5639 PORT BAUD [average]
class Program
{
    static int Average(string[] args, int index)
    {
        // The averaging count comes from args[index] and is 3 when that argument is absent; a
        // value that is not a number throws FormatException.
        return args.Length > index ? int.Parse(args[index]) : 3;
    }

    static IProbe Create(string[] args)
    {
        // Probes that need a port read it from args[1], which moves their averaging count to a
        // later index; a missing port throws IndexOutOfRangeException.
        switch (args[0])
        {
            case "dummy": return new DummyProbe(Average(args, 1));
            case "k10": return new KleinK10(args[1], Average(args, 2));
            case "eyeone": return new EyeOne(Average(args, 1));
            case "specbos1211": return new JETI_specbos_spectraval("", Average(args, 1), "JETI: specbos 1211");
            case "spectraval1501": return new JETI_specbos_spectraval("", Average(args, 1), "JETI: spectraval 1501/1511");
            case "cs200": return new MinoltaCs200(Average(args, 1));
            case "sdk2": return new MinoltaUsbSdk2(Average(args, 1));
            case "ca200": return new MinoltaUsb(Average(args, 1));
            // CrProbe takes the averaging count first and the port second, the reverse of KleinK10
            // and Pm5639.
            case "cr250": return new CrProbe(Average(args, 2), args[1]);
            case "pr": return new PhotoResearchPR(Average(args, 1));
            case "pm5639": return new Pm5639(args[1], int.Parse(args[2]), Average(args, 3));
            default: throw new ArgumentException("unknown probe: " + args[0]);
        }
    }

    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: ProbeExample PROBE [PORT [BAUD]] [AVERAGE]");
            return 2;
        }
        IProbe probe = Create(args);
        bool connected = false;
        // Every failed try sleeps, the fifth included, so a probe that never connects costs about
        // 1 s (5 × 200 ms) before the loop ends.
        for (int i = 0; i < 5 && !connected; i++)
        {
            connected = probe.isConnected();
            if (!connected) Thread.Sleep(200);
        }
        // init and read run even when the probe did not connect, so their return codes show how
        // that probe reports the failure.
        Console.WriteLine(connected ? "connected" : "not connected");
        Console.WriteLine("init: " + probe.init());
        if (probe.needCalinration)
        {
            Console.WriteLine("calibrate: " + probe.calibrate());
        }
        CIExyY xyY = new CIExyY();
        // read fills xyY through the ref argument and returns its own status code, printed next to
        // the values.
        int result = probe.read(ref xyY);
        Console.WriteLine("read: return code {0}, x4 {1}, y4 {2}, Y {3}", result, xyY.x4, xyY.y4, xyY.Y);
        Console.WriteLine("message: " + probe.getMessageString("CALIBRATE"));
        Console.WriteLine("probe type: " + probe.getProbeType());
        probe.Close();
        return 0;
    }
}
