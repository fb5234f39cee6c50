/*
 * Stand-in of the Silverlight runtime's media pipeline. MediaElement opens a Windows Media (ASF)
 * file on the dispatcher, reads from its header the duration, the video height and the script
 * commands that become timeline markers, and plays on the virtual clock, decoding nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows.Media
{
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped }

    public delegate void TimelineMarkerRoutedEventHandler(object sender, TimelineMarkerRoutedEventArgs e);

    public class TimelineMarker
    {
        public TimeSpan Time { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
    }

    public class TimelineMarkerCollection : Collection<TimelineMarker>
    {
    }

    public class TimelineMarkerRoutedEventArgs : RoutedEventArgs
    {
        public TimelineMarker Marker { get; set; }
    }

    /// <summary>Reads the header objects of an ASF file (GUIDs and layouts from the ASF specification).</summary>
    internal static class AsfHeader
    {
        private static readonly Guid Header = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        private static readonly Guid FileProperties = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");
        private static readonly Guid StreamProperties = new Guid("B7DC0791-A9B7-11CF-8EE6-00C00C205365");
        private static readonly Guid VideoMedia = new Guid("BC19EFC0-5B4D-11CF-A8FD-00805F5C442B");
        private static readonly Guid ScriptCommand = new Guid("1EFB1A30-0B62-11D0-A39B-00A0C90348F6");

        internal static void Read(string path, out TimeSpan duration, out int videoHeight, List<TimelineMarker> markers)
        {
            duration = TimeSpan.Zero;
            videoHeight = 0;
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                if (new Guid(reader.ReadBytes(16)) != Header)
                    throw new InvalidDataException(path + " is not an ASF file");
                reader.ReadInt64();
                int count = reader.ReadInt32();
                reader.ReadBytes(2);
                for (int i = 0; i < count; i++)
                {
                    long start = reader.BaseStream.Position;
                    Guid id = new Guid(reader.ReadBytes(16));
                    long size = reader.ReadInt64();
                    if (id == FileProperties)
                    {
                        // File ID, file size, creation date and packet count come before the durations.
                        reader.ReadBytes(16 + 8 + 8 + 8);
                        long playDuration = reader.ReadInt64();
                        reader.ReadInt64();
                        long preroll = reader.ReadInt64();
                        duration = TimeSpan.FromTicks(playDuration) - TimeSpan.FromMilliseconds(preroll);
                    }
                    else if (id == StreamProperties && new Guid(reader.ReadBytes(16)) == VideoMedia)
                    {
                        // Error correction type, time offset, the two data lengths, flags, reserved,
                        // then the encoded image width and height.
                        reader.ReadBytes(16 + 8 + 4 + 4 + 2 + 4 + 4);
                        videoHeight = reader.ReadInt32();
                    }
                    else if (id == ScriptCommand)
                    {
                        reader.ReadBytes(16);
                        int commands = reader.ReadUInt16();
                        string[] types = new string[reader.ReadUInt16()];
                        for (int t = 0; t < types.Length; t++)
                            types[t] = ReadString(reader);
                        for (int c = 0; c < commands; c++)
                        {
                            TimeSpan time = TimeSpan.FromMilliseconds(reader.ReadUInt32());
                            string type = types[reader.ReadUInt16()];
                            markers.Add(new TimelineMarker { Time = time, Type = type, Text = ReadString(reader) });
                        }
                    }
                    reader.BaseStream.Position = start + size;
                }
            }
        }

        private static string ReadString(BinaryReader reader)
        {
            int length = reader.ReadUInt16();
            return Encoding.Unicode.GetString(reader.ReadBytes(length * 2)).TrimEnd('\0');
        }
    }
}

namespace System.Windows.Controls
{
    public class MediaElement : FrameworkElement
    {
        private Uri source;
        private TimeSpan position;
        private MediaElementState currentState = MediaElementState.Closed;

        public bool AutoPlay { get; set; } = true;
        public bool IsMuted { get; set; }
        public double Volume { get; set; } = 0.5;
        public double BufferingProgress { get; private set; }
        public double DownloadProgress { get; private set; }
        public Duration NaturalDuration { get; private set; }
        public int NaturalVideoHeight { get; private set; }
        public TimelineMarkerCollection Markers { get; private set; } = new TimelineMarkerCollection();

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler BufferingProgressChanged;
        public event RoutedEventHandler DownloadProgressChanged;
        public event TimelineMarkerRoutedEventHandler MarkerReached;

        public MediaElementState CurrentState
        {
            get { return currentState; }
            private set
            {
                if (currentState == value)
                    return;
                currentState = value;
                CurrentStateChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        /// <summary>Setting it closes the media and, unless null, opens the new one later on the dispatcher.</summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                VirtualClock.Media.Remove(this);
                position = TimeSpan.Zero;
                BufferingProgress = DownloadProgress = 0;
                Markers = new TimelineMarkerCollection();
                CurrentState = value == null ? MediaElementState.Closed : MediaElementState.Opening;
                if (value != null)
                    VirtualClock.Enqueue(() => Open(value));
            }
        }

        /// <summary>A seek on open media refills the buffer, which the stand-in's does at once.</summary>
        public TimeSpan Position
        {
            get { return position; }
            set
            {
                if (!IsOpen)
                    return;
                position = value < TimeSpan.Zero ? TimeSpan.Zero : value > NaturalDuration.TimeSpan ? NaturalDuration.TimeSpan : value;
                BufferingProgressChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        private bool IsOpen
        {
            get { return currentState != MediaElementState.Closed && currentState != MediaElementState.Opening; }
        }

        public void Play()
        {
            if (IsOpen)
                CurrentState = MediaElementState.Playing;
        }

        public void Pause()
        {
            if (IsOpen)
                CurrentState = MediaElementState.Paused;
        }

        public void Stop()
        {
            if (!IsOpen)
                return;
            position = TimeSpan.Zero;
            CurrentState = MediaElementState.Stopped;
        }

        private void Open(Uri uri)
        {
            if (uri != source)
                return;
            TimeSpan duration;
            int videoHeight;
            List<TimelineMarker> markers = new List<TimelineMarker>();
            // A file that is not ASF makes AsfHeader throw InvalidDataException out of this queued
            // call. Silverlight instead reports a failed open through MediaFailed, which this stub
            // lacks, and it also plays formats such as MP4.
            AsfHeader.Read(uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString, out duration, out videoHeight, markers);
            NaturalDuration = new Duration(duration);
            NaturalVideoHeight = videoHeight;
            foreach (TimelineMarker marker in markers.OrderBy(m => m.Time))
                Markers.Add(marker);
            // Buffering completes in one step and the state never becomes Buffering. Silverlight's
            // MediaElement fills its buffer over time and can pass through Buffering.
            BufferingProgress = 1;
            BufferingProgressChanged?.Invoke(this, new RoutedEventArgs());
            VirtualClock.Media.Add(this);
            MediaOpened?.Invoke(this, new RoutedEventArgs());
            CurrentState = AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
        }

        /// <summary>A progressive download: ten seconds of media a second, in any state.</summary>
        internal void Download(TimeSpan step)
        {
            if (DownloadProgress >= 1)
                return;
            // Progress grows at a fixed rate, not with a network: a 100-second file gains 0.1 for
            // each second of clock and reaches 1 after 10 seconds. Silverlight's progress follows
            // the actual download.
            DownloadProgress = Math.Min(1, DownloadProgress + step.TotalSeconds * 10 / NaturalDuration.TimeSpan.TotalSeconds);
            DownloadProgressChanged?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// One clock step: each marker after the step's start and at or before its end is reached
        /// with the position at its time; a handler that pauses stops the media there. At the end
        /// the position stays, the state becomes Paused and MediaEnded is raised.
        /// </summary>
        internal void Advance(TimeSpan step)
        {
            TimeSpan start = position;
            TimeSpan end = start + step < NaturalDuration.TimeSpan ? start + step : NaturalDuration.TimeSpan;
            foreach (TimelineMarker marker in Markers.Where(m => m.Time > start && m.Time <= end).ToList())
            {
                position = marker.Time;
                MarkerReached?.Invoke(this, new TimelineMarkerRoutedEventArgs { Marker = marker });
                if (currentState != MediaElementState.Playing || position != marker.Time)
                    return;
            }
            position = end;
            if (end < NaturalDuration.TimeSpan)
                return;
            CurrentState = MediaElementState.Paused;
            MediaEnded?.Invoke(this, new RoutedEventArgs());
        }
    }
}
