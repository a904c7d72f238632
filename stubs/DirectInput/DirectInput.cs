// Stand-in for Managed DirectX 1.1 DirectInput (Microsoft.DirectX.DirectInput.dll), which
// can't be had here. It is not DirectX: it holds only the members Keyboard Overdrive calls,
// and offers one game controller while the file named by the variable KO_JOYSTICK exists.
// Each read of Device.CurrentJoystickState parses that file into a new snapshot; its lines:
//   x N | y N | z N | rx N | ry N | rz N    axis positions (the range set by SetRange, e.g. -5000..5000)
//   sliders N N                             the two sliders
//   povs N [N...]                           one value a POV hat: -1 centred, else hundredths of a degree
//   buttons B B ...                         one 0 or 1 a button
// The numbers of POV hats and buttons listed are the device's capabilities.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.DirectX
{
    /// <summary>
    /// Thrown when the device can no longer be read, e.g. after it was unplugged.
    /// </summary>
    public class DirectXException : Exception
    {
        public DirectXException(string message)
            : base(message)
        {
        }
    }
}

namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass { GameControl = 4 }

    public enum DeviceType { Joystick = 0x14 }

    [Flags]
    public enum EnumDevicesFlags { AttachedOnly = 1 }

    [Flags]
    public enum CooperativeLevelFlags { Exclusive = 1, NonExclusive = 2, Foreground = 4, Background = 8 }

    [Flags]
    public enum DeviceObjectTypeFlags { Axis = 3 }

    public enum ParameterHow { ById = 1 }

    public struct InputRange
    {
        public int Min;
        public int Max;

        public InputRange(int min, int max)
        {
            Min = min;
            Max = max;
        }
    }

    public struct DeviceCaps
    {
        public int NumberAxes;
        public int NumberButtons;
        public int NumberPointOfViews;
    }

    public struct DeviceInstance
    {
        public Guid InstanceGuid;
        public DeviceType DeviceType;
    }

    public struct DeviceObjectInstance
    {
        public int ObjectId;
    }

    public class DeviceList : IEnumerable
    {
        private readonly List<DeviceInstance> devices = new List<DeviceInstance>();

        internal DeviceList(IEnumerable<DeviceInstance> devices)
        {
            this.devices.AddRange(devices);
        }

        public IEnumerator GetEnumerator()
        {
            return devices.GetEnumerator();
        }
    }

    public class DeviceObjectList : IEnumerable
    {
        private readonly List<DeviceObjectInstance> objects = new List<DeviceObjectInstance>();

        internal DeviceObjectList(IEnumerable<DeviceObjectInstance> objects)
        {
            this.objects.AddRange(objects);
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public static class Manager
    {
        internal static readonly Guid JoystickGuid = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");

        internal static string StatePath
        {
            get { return Environment.GetEnvironmentVariable("KO_JOYSTICK"); }
        }

        /// <summary>
        /// Lists the one game controller while its state file exists.
        /// </summary>
        public static DeviceList GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            List<DeviceInstance> devices = new List<DeviceInstance>();
            if (deviceClass == DeviceClass.GameControl && StatePath != null && File.Exists(StatePath))
            {
                DeviceInstance joystick = new DeviceInstance();
                joystick.InstanceGuid = JoystickGuid;
                joystick.DeviceType = DeviceType.Joystick;
                devices.Add(joystick);
            }
            return new DeviceList(devices);
        }
    }

    public class DeviceProperties
    {
        private readonly Dictionary<int, InputRange> ranges = new Dictionary<int, InputRange>();

        public bool AxisModeAbsolute { get; set; }

        public void SetRange(ParameterHow how, int obj, InputRange range)
        {
            ranges[obj] = range;
        }

        public InputRange GetRange(ParameterHow how, int obj)
        {
            InputRange range;
            return ranges.TryGetValue(obj, out range) ? range : new InputRange(0, 65535);
        }
    }

    public class Device
    {
        private const int AxisCount = 6;
        private readonly DeviceInstance instance;
        private readonly DeviceProperties properties = new DeviceProperties();

        public Device(Guid instanceGuid)
        {
            instance.InstanceGuid = instanceGuid;
            instance.DeviceType = DeviceType.Joystick;
        }

        public DeviceInstance DeviceInformation
        {
            get { return instance; }
        }

        public DeviceProperties Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// The six axes (an absolute axis's id holds the Axis flags).
        /// </summary>
        public DeviceObjectList Objects
        {
            get
            {
                List<DeviceObjectInstance> axes = new List<DeviceObjectInstance>();
                for (int i = 0; i < AxisCount; i++)
                {
                    DeviceObjectInstance axis = new DeviceObjectInstance();
                    axis.ObjectId = 2 | (i << 8);
                    axes.Add(axis);
                }
                return new DeviceObjectList(axes);
            }
        }

        public DeviceCaps Caps
        {
            get
            {
                Dictionary<string, string[]> lines = ReadState();
                DeviceCaps caps = new DeviceCaps();
                caps.NumberAxes = AxisCount;
                caps.NumberButtons = lines.ContainsKey("buttons") ? lines["buttons"].Length : 0;
                caps.NumberPointOfViews = lines.ContainsKey("povs") ? lines["povs"].Length : 0;
                return caps;
            }
        }

        public JoystickState CurrentJoystickState
        {
            get { return new JoystickState(ReadState()); }
        }

        public void SetCooperativeLevel(IntPtr window, CooperativeLevelFlags flags)
        {
        }

        public void Acquire()
        {
        }

        public void Dispose()
        {
        }

        private static Dictionary<string, string[]> ReadState()
        {
            string path = Manager.StatePath;
            if (path == null || !File.Exists(path))
            {
                throw new DirectXException("The game controller was unplugged.");
            }

            Dictionary<string, string[]> lines = new Dictionary<string, string[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 1)
                {
                    string[] values = new string[words.Length - 1];
                    Array.Copy(words, 1, values, 0, values.Length);
                    lines[words[0].ToLowerInvariant()] = values;
                }
            }
            return lines;
        }
    }

    /// <summary>
    /// A snapshot of the joystick: 128 buttons, 4 POV hats and 2 sliders, as DirectInput reports them.
    /// </summary>
    public struct JoystickState
    {
        public int X;
        public int Y;
        public int Z;
        public int Rx;
        public int Ry;
        public int Rz;
        private int[] sliders;
        private int[] povs;
        private byte[] buttons;

        internal JoystickState(Dictionary<string, string[]> lines)
        {
            X = Axis(lines, "x");
            Y = Axis(lines, "y");
            Z = Axis(lines, "z");
            Rx = Axis(lines, "rx");
            Ry = Axis(lines, "ry");
            Rz = Axis(lines, "rz");
            sliders = Values(lines, "sliders", 2, 0);
            povs = Values(lines, "povs", 4, -1);
            int[] pressed = Values(lines, "buttons", 128, 0);
            buttons = new byte[128];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = (byte)(pressed[i] != 0 ? 0x80 : 0);
            }
        }

        public byte[] GetButtons()
        {
            return (byte[])buttons.Clone();
        }

        public int[] GetPointOfView()
        {
            return (int[])povs.Clone();
        }

        public int[] GetSlider()
        {
            return (int[])sliders.Clone();
        }

        private static int Axis(Dictionary<string, string[]> lines, string name)
        {
            return lines.ContainsKey(name) ? int.Parse(lines[name][0]) : 0;
        }

        private static int[] Values(Dictionary<string, string[]> lines, string name, int count, int missing)
        {
            int[] values = new int[count];
            string[] given = lines.ContainsKey(name) ? lines[name] : new string[0];
            for (int i = 0; i < count; i++)
            {
                values[i] = i < given.Length ? int.Parse(given[i]) : missing;
            }
            return values;
        }
    }
}
