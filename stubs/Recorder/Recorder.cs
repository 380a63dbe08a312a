// Stand-in for the desktop screen-recording program that the Testify kit starts on Windows, OSX and
// Linux players (TestifyDesktopRecordingBridge, through the TESTIFY_RECORDER setting).
// Usage: Recorder <output file>. It writes recording data into the file, prints "recording" once
// the first data is written, and keeps writing until a line "stop" arrives or its standard input
// closes; then it closes the file and exits.
using System;
using System.IO;
using System.Threading;

var stop = new ManualResetEventSlim();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null && line != "stop")
    {
    }
    stop.Set();
}) { IsBackground = true }.Start();

using (var file = File.Create(args[0]))
{
    var frame = new byte[4096];
    var random = new Random();
    do
    {
        random.NextBytes(frame);
        file.Write(frame, 0, frame.Length);
        file.Flush();
        if (file.Length == frame.Length)
        {
            Console.WriteLine("recording");
        }
    }
    while (!stop.Wait(100));
}
