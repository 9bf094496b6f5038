/*
 * A single KClmtrWrap runs three event streams in turn, each started and stopped before the next
 * begins, and every handler stays subscribed after its stream stops. The flicker and counts
 * handlers each print only the first event they see, using a reset event that also lets Main wait
 * at most five seconds for it.
 */
using System;
using System.Threading;
using KClmtrBase.KClmtrWrapper;

// Connects a K-10 on the port given, takes one measurement, measures continuously for a moment,
// takes one flicker result and one counts reading, and converts one xyY:  KClmtrExample PORT
class Program
{
    static int Main(string[] args)
    {
        // Accepts either 7 or COM7 and uses port 5 when no argument is given; anything else that
        // is not a number makes int.Parse throw.
        int port = args.Length > 0 ? int.Parse(args[0].Replace("COM", "")) : 5;
        using (KClmtrWrap k10 = new KClmtrWrap())
        {
            if (!k10.connect(port))
            {
                Console.WriteLine("no K-10 on port {0}", port);
                return 1;
            }
            // Averages three samples into one measurement; the using block releases it right after
            // printing.
            using (wMeasurement m = k10.getNextMeasurement(3))
            {
                Console.WriteLine("measurement: x {0:F4}, y {1:F4}, Y {2:F4}, u' {3:F4}, v' {4:F4}, CCT {5:F0} K, error {6}",
                    m.CIE1931_x, m.CIE1931_y, m.BigY, m.CIE1974_u, m.CIE1974_v, m.ColorTemputure_K, m.errorcode);
            }

            k10.measureEvent += (sender, e) => Console.WriteLine("measure event: x {0:F4}, y {1:F4}, Y {2:F4}",
                e.Measurement.CIE1931_x, e.Measurement.CIE1931_y, e.Measurement.BigY);
            k10.startMeasuring();
            // Prints as many measure events as arrive within 350 ms, which may be none.
            Thread.Sleep(350);
            k10.stopMeasuring();

            ManualResetEventSlim flickered = new ManualResetEventSlim();
            k10.flickerEvent += (sender, e) =>
            {
                // Events can still arrive after the first one and before stopFlicker takes effect;
                // IsSet makes the handler drop them.
                if (flickered.IsSet) return;
                Console.WriteLine("flicker: Y {0:F4}, peaks {1}, spectrum bins {2}, error {3}",
                    e.Flicker.BigY, e.Flicker.PeakFrequencyPercent.Row, e.Flicker.FlickerPercent.Row, e.Flicker.ErrorCode);
                flickered.Set();
            };
            k10.startFlicker();
            // Wait returns false after 5 s without an event; the stream is stopped and the program
            // goes on either way.
            flickered.Wait(5000);
            k10.stopFlicker();

            ManualResetEventSlim counted = new ManualResetEventSlim();
            k10.CountsEvent += (sender, e) =>
            {
                if (counted.IsSet) return;
                Console.WriteLine("counts: ranges {0}/{1}/{2}, error {3}", e.Counts.RedRange, e.Counts.GreenRange, e.Counts.BlueRange, e.Counts.ErrorCode);
                counted.Set();
            };
            k10.startMeasureCounts();
            counted.Wait(5000);
            k10.stopMeasureCounts();

            using (wMeasurement c = wMeasurement.fromxyY(0.3127, 0.3290, 100))
            {
                Console.WriteLine("fromxyY(0.3127, 0.3290, 100): X {0:F2}, Y {1:F2}, Z {2:F2}, CCT {3:F0} K, duv {4:F4}",
                    c.BigX, c.BigY, c.BigZ, c.ColorTemputure_K, c.ColorTemputure_duv);
            }
            // The port is closed inside the using block, before the wrapper is disposed.
            k10.closePort();
        }
        return 0;
    }
}
